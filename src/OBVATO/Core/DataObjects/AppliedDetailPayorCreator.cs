using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class AppliedDetailPayorCreator : Singleton<AppliedDetailPayorCreator>, IBusinessObjectCreator<AppliedDetailPayor>
    {
        /// <summary>
        /// The applied detail payor read by id; null when it cannot be read.
        /// </summary>
        public AppliedDetailPayor Create(int id, Context context)
        {
            AppliedDetailPayor item = new AppliedDetailPayor(id, context);
            return item.Load() == Status.Success ? item : null;
        }

        public AppliedDetailPayor Create(JCAttributeCollection attributes, Context context)
        {
            return new AppliedDetailPayor(attributes, context);
        }
    }
}
