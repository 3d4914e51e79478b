using System;
using OBVATO.Core.DataAccess;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// A message left on an object (an actor, a matter...) for the users: an import that could
    /// not take a value, a check to do. It has a level (info, warning, error), a title and a
    /// message; the title is the message when none is given.
    /// </summary>
    public class Notification : BusinessObject
    {
        public Notification(Context context = null) : base(context)
        {
        }

        public Notification(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public Notification(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        /// <summary>
        /// A new notification on the object.
        /// </summary>
        public Notification(BusinessObject businessObject, NotificationLevel level, string title, string message)
            : base(businessObject?.Context)
        {
            if (businessObject != null)
            {
                ObjectClassId = businessObject.ClassId;
                ObjectId = businessObject.Id;
            }
            Level = level;
            Title = title;
            Message = message;
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DANotification(Context.Storage);
        }

        public override string ToString()
        {
            return Title;
        }

        /// <summary>
        /// The class of the object the notification is on.
        /// </summary>
        public int ObjectClassId
        {
            get { return Convert.ToInt32(Attributes[NotificationAttributes.ObjectClassId]); }
            set { SetAttribute(NotificationAttributes.ObjectClassId, value); }
        }

        /// <summary>
        /// The id of the object the notification is on.
        /// </summary>
        public int ObjectId
        {
            get { return Convert.ToInt32(Attributes[NotificationAttributes.ObjectId]); }
            set { SetAttribute(NotificationAttributes.ObjectId, value); }
        }

        public NotificationLevel Level
        {
            get { return (NotificationLevel)Convert.ToInt32(Attributes[NotificationAttributes.Level] ?? 0); }
            set { SetAttribute(NotificationAttributes.Level, (int)value); }
        }

        /// <summary>
        /// The title; the message when none was given.
        /// </summary>
        public string Title
        {
            get
            {
                string title = Attributes[NotificationAttributes.Title] as string;
                return string.IsNullOrEmpty(title) ? Message : title;
            }
            set { SetAttribute(NotificationAttributes.Title, value); }
        }

        public string Message
        {
            get { return Attributes[NotificationAttributes.Message] as string; }
            set { SetAttribute(NotificationAttributes.Message, value); }
        }
    }
}
