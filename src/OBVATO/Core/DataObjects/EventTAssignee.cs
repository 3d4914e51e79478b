using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Who an event of a timetable is assigned to: the holder of an intervenor role of the matter,
    /// a given actor, the current user... (AssigneeType).
    /// </summary>
    public class EventTAssignee : BusinessObject
    {
        private LazyBusinessObject<EventTemplate> m_Event;

        public EventTAssignee(Context context = null) : base(context)
        {
        }

        public EventTAssignee(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public EventTAssignee(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        protected override void Initialize()
        {
            base.Initialize();
            m_Event = new LazyBusinessObject<EventTemplate>(Singleton<EventTemplateCreator>.Instance, this, EventTAssigneeAttributes.EventTemplateId, false, Context);
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DAEventTAssignee(Context.Storage);
        }

        public EventTemplate Event
        {
            get { return m_Event.Value; }
            set { SetObjectProperty(nameof(Event), m_Event, value); }
        }

        public AssigneeType AssigneeType
        {
            get { return (AssigneeType)Convert.ToInt32(Attributes[EventTAssigneeAttributes.AssigneeType]); }
            set { SetAttribute(EventTAssigneeAttributes.AssigneeType, (int)value); }
        }

        /// <summary>
        /// The intervenor role whose holder gets the activity.
        /// </summary>
        public int IntervenorRoleId
        {
            get { return Convert.ToInt32(Attributes[EventTAssigneeAttributes.IntervenorRoleId]); }
            set { SetAttribute(EventTAssigneeAttributes.IntervenorRoleId, value); }
        }

        /// <summary>
        /// The actor who gets the activity.
        /// </summary>
        public int ActorId
        {
            get { return Convert.ToInt32(Attributes[EventTAssigneeAttributes.ActorId]); }
            set { SetAttribute(EventTAssigneeAttributes.ActorId, value); }
        }

#pragma warning disable 612
        /// <summary>
        /// The kind of assignee before AssigneeType.
        /// </summary>
        [Obsolete]
        public EventTAssigneeTypes Type
        {
            get { return (EventTAssigneeTypes)Convert.ToInt32(Attributes[EventTAssigneeAttributes.Type]); }
            set { SetAttribute(EventTAssigneeAttributes.Type, (int)value); }
        }

        /// <summary>
        /// The assignee before ActorId.
        /// </summary>
        [Obsolete]
        public int AssigneeId
        {
            get { return Convert.ToInt32(Attributes[EventTAssigneeAttributes.AssigneeId]); }
            set { SetAttribute(EventTAssigneeAttributes.AssigneeId, value); }
        }

        /// <summary>
        /// The matter role of an assignee of Type MatterRelated (kept in AssigneeId).
        /// </summary>
        [Obsolete]
        public MatterRole MatterRole
        {
            get { return (MatterRole)AssigneeId; }
            set { AssigneeId = (int)value; }
        }
#pragma warning restore 612
    }
}
