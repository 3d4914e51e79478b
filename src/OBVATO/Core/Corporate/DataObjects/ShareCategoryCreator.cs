/*
 * Builds ShareCategory objects as a shared singleton. Given an id, it loads the row and returns
 * null when the load does not succeed. Given an attribute set, it wraps values already read and
 * makes no query.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;

namespace OBVATO.Core.Corporate.DataObjects
{
    public class ShareCategoryCreator : Singleton<ShareCategoryCreator>, IBusinessObjectCreator<ShareCategory>
    {
        /// <summary>
        /// The object read by id; null when it cannot be read.
        /// </summary>
        public ShareCategory Create(int id, Context context)
        {
            ShareCategory item = new ShareCategory(id, context);
            return item.Load() == Status.Success ? item : null;
        }

        public ShareCategory Create(JCAttributeCollection attributes, Context context)
        {
            return new ShareCategory(attributes, context);
        }
    }
}
