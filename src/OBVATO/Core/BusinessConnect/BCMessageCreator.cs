using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;

namespace OBVATO.Core.BusinessConnect
{
    public class BCMessageCreator : Singleton<BCMessageCreator>, IBusinessObjectCreator<BCMessage>
    {
        /// <summary>
        /// Loads the message of this id; null when it does not load.
        /// </summary>
        public BCMessage Create(int id, Context context = null)
        {
            var message = new BCMessage(id, context);

            if (message.Load() != Status.Success)
                return null;

            return message;
        }

        public BCMessage Create(JCAttributeCollection attributes, Context context = null)
        {
            return new BCMessage(attributes, context);
        }
    }
}
