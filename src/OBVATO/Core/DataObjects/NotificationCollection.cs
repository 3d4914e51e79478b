using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class NotificationCollection : BusinessObjectCollection<Notification>
    {
        public NotificationCollection(Context context = null) : base(context)
        {
        }

        public NotificationCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        protected override IBusinessObjectCreator<Notification> InstanceCreator
        {
            get { return Singleton<NotificationCreator>.Instance; }
        }

        /// <summary>
        /// A notification read under its object is on that object (its class and id).
        /// </summary>
        protected override void InitializeInstance(Notification instance)
        {
            if (Parent != null)
            {
                instance.ObjectClassId = Parent.ClassId;
                instance.ObjectId = Parent.Id;
            }
        }

        /// <summary>
        /// Under a parent, the parent id filter of the base applies to the notifications of its
        /// class only.
        /// </summary>
        protected override void AddDefaultWhere(QueryBuilder queryBuilder)
        {
            base.AddDefaultWhere(queryBuilder);
            if (Parent != null && ParentIdAttribute != null)
                queryBuilder += "AND " + ColumnName(NotificationAttributes.ObjectClassId) + "=" + ComputeQueryValue(NotificationAttributes.ObjectClassId, Parent.ClassId);
        }

        /// <summary>
        /// The notifications take the related object's class as well as its id.
        /// </summary>
        public override void SyncWithRelatedObject(BusinessObject relatedObject, Enum itemAttribute)
        {
            base.SyncWithRelatedObject(relatedObject, itemAttribute);
            if (relatedObject != null)
            {
                foreach (Notification notification in this)
                    notification.ObjectClassId = relatedObject.ClassId;
            }
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DANotification(Context.Storage);
        }
    }
}
