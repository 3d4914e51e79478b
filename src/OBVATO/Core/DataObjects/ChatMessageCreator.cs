/*
 * Builds ChatMessage objects, either by reading one stored row by id or from an attribute set
 * already in hand, and serves both the typed and the untyped creator interfaces.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class ChatMessageCreator : Singleton<ChatMessageCreator>, IBusinessObjectCreator<ChatMessage>, IBusinessObjectCreator
    {
        /// <summary>
        /// The object read by id; null when it cannot be read.
        /// </summary>
        public ChatMessage Create(int id, Context context)
        {
            ChatMessage item = new ChatMessage(id, context);
            // Load must report Success; any other status gives null rather than a half-filled
            // object.
            return item.Load() == Status.Success ? item : null;
        }

        public ChatMessage Create(JCAttributeCollection attributes, Context context)
        {
            return new ChatMessage(attributes, context);
        }

        /// <summary>
        /// The untyped interface forwards to the typed method, so both paths behave alike and
        /// return the message as a BusinessObject.
        /// </summary>
        BusinessObject IBusinessObjectCreator.Create(int id, Context context)
        {
            return Create(id, context);
        }

        BusinessObject IBusinessObjectCreator.Create(JCAttributeCollection attributes, Context context)
        {
            return Create(attributes, context);
        }
    }
}
