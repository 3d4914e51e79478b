/*
 * Holds the assignees of an event template, created through the assignee creator and stored with
 * DAEventTAssignee. EventTemplate builds it as a dependency keyed on
 * EventTAssigneeAttributes.EventTemplateId. Each item read under an EventTemplate is given that
 * object as its Event.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class EventTAssigneeCollection : BusinessObjectCollection<EventTAssignee>
    {
        public EventTAssigneeCollection(Context context = null) : base(context)
        {
        }

        public EventTAssigneeCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        protected override IBusinessObjectCreator<EventTAssignee> InstanceCreator
        {
            get { return Singleton<EventTAssigneeCreator>.Instance; }
        }

        /// <summary>
        /// An assignee read under its event refers to it without reading it again.
        /// </summary>
        protected override void InitializeInstance(EventTAssignee instance)
        {
            // Under any other parent, the item's Event is left as read.
            if (Parent is EventTemplate)
                instance.Event = (EventTemplate)Parent;
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DAEventTAssignee(Context.Storage);
        }
    }
}
