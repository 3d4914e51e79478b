using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;

namespace OBVATO.Core.Corporate.DataObjects
{
    public class BankInfoCreator : Singleton<BankInfoCreator>, IBusinessObjectCreator<BankInfo>
    {
        /// <summary>
        /// The object read by id; null when it cannot be read.
        /// </summary>
        public BankInfo Create(int id, Context context)
        {
            BankInfo item = new BankInfo(id, context);
            return item.Load() == Status.Success ? item : null;
        }

        public BankInfo Create(JCAttributeCollection attributes, Context context)
        {
            return new BankInfo(attributes, context);
        }
    }
}
