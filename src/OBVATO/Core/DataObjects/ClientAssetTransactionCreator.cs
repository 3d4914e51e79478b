/*
 * Builds client asset transactions in two ways: by id, which reads the row at once and gives null
 * unless the read succeeds, or from attributes already read, which never touches storage.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class ClientAssetTransactionCreator : Singleton<ClientAssetTransactionCreator>, IBusinessObjectCreator<ClientAssetTransaction>
    {
        /// <summary>
        /// The asset transaction read by id; null when it cannot be read.
        /// </summary>
        public ClientAssetTransaction Create(int id, Context context)
        {
            ClientAssetTransaction item = new ClientAssetTransaction(id, context);
            // Any status other than Success gives null, not just a missing row.
            return item.Load() == Status.Success ? item : null;
        }

        public ClientAssetTransaction Create(JCAttributeCollection attributes, Context context)
        {
            // The object is built only from the attributes given, with no read of its own.
            return new ClientAssetTransaction(attributes, context);
        }
    }
}
