/*
 * Builds ShareCertificate objects as a shared singleton. Given an id, it loads the row and returns
 * null when the load does not succeed. Given an attribute set, it wraps values already read and
 * makes no query.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;

namespace OBVATO.Core.Corporate.DataObjects
{
    public class ShareCertificateCreator : Singleton<ShareCertificateCreator>, IBusinessObjectCreator<ShareCertificate>
    {
        /// <summary>
        /// The object read by id; null when it cannot be read.
        /// </summary>
        public ShareCertificate Create(int id, Context context)
        {
            ShareCertificate item = new ShareCertificate(id, context);
            return item.Load() == Status.Success ? item : null;
        }

        public ShareCertificate Create(JCAttributeCollection attributes, Context context)
        {
            return new ShareCertificate(attributes, context);
        }
    }
}
