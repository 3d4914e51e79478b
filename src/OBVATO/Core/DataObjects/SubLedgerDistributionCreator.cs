using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class SubLedgerDistributionCreator : Singleton<SubLedgerDistributionCreator>, IBusinessObjectCreator<SubLedgerDistribution>
    {
        /// <summary>
        /// The distribution line read by id; null when it cannot be read.
        /// </summary>
        public SubLedgerDistribution Create(int id, Context context)
        {
            SubLedgerDistribution item = new SubLedgerDistribution(id, context);
            return item.Load() == Status.Success ? item : null;
        }

        public SubLedgerDistribution Create(JCAttributeCollection attributes, Context context)
        {
            return new SubLedgerDistribution(attributes, context);
        }
    }
}
