using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class ClientAssetCreator : Singleton<ClientAssetCreator>, IBusinessObjectCreator<ClientAsset>
    {
        /// <summary>
        /// The client asset read by id; null when it cannot be read.
        /// </summary>
        public ClientAsset Create(int id, Context context)
        {
            ClientAsset item = new ClientAsset(id, context);
            return item.Load() == Status.Success ? item : null;
        }

        public ClientAsset Create(JCAttributeCollection attributes, Context context)
        {
            return new ClientAsset(attributes, context);
        }
    }
}
