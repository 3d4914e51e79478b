/*
 * Makes ShareAccount objects for one shared singleton, either by reading one by its id or by
 * wrapping attributes already read.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;

namespace OBVATO.Core.Corporate.DataObjects
{
    public class ShareAccountCreator : Singleton<ShareAccountCreator>, IBusinessObjectCreator<ShareAccount>
    {
        /// <summary>
        /// The object read by id; null when it cannot be read.
        /// </summary>
        public ShareAccount Create(int id, Context context)
        {
            ShareAccount item = new ShareAccount(id, context);
            // Any load status other than Success gives null, so callers must check for null.
            return item.Load() == Status.Success ? item : null;
        }

        public ShareAccount Create(JCAttributeCollection attributes, Context context)
        {
            // Nothing is read here; the attributes are used as they are.
            return new ShareAccount(attributes, context);
        }
    }
}
