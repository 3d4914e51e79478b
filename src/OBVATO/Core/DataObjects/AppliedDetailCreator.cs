using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class AppliedDetailCreator : Singleton<AppliedDetailCreator>, IBusinessObjectCreator<AppliedDetail>
    {
        /// <summary>
        /// The applied detail read by id; null when it cannot be read.
        /// </summary>
        public AppliedDetail Create(int id, Context context)
        {
            AppliedDetail item = new AppliedDetail(id, context);
            return item.Load() == Status.Success ? item : null;
        }

        public AppliedDetail Create(JCAttributeCollection attributes, Context context)
        {
            return new AppliedDetail(attributes, context);
        }
    }
}
