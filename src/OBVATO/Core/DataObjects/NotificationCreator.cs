using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class NotificationCreator : Singleton<NotificationCreator>, IBusinessObjectCreator<Notification>
    {
        /// <summary>
        /// The object read by id; null when it cannot be read.
        /// </summary>
        public Notification Create(int id, Context context)
        {
            Notification item = new Notification(id, context);
            return item.Load() == Status.Success ? item : null;
        }

        public Notification Create(JCAttributeCollection attributes, Context context)
        {
            return new Notification(attributes, context);
        }
    }
}
