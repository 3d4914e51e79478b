using System;
using System.Linq;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class EventTemplateCollection : BusinessObjectCollection<EventTemplate>
    {
        public EventTemplateCollection(Context context = null) : base(context)
        {
        }

        public EventTemplateCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        protected override IBusinessObjectCreator<EventTemplate> InstanceCreator
        {
            get { return Singleton<EventTemplateCreator>.Instance; }
        }

        /// <summary>
        /// An event read under its parent event refers to it without reading it again.
        /// </summary>
        protected override void InitializeInstance(EventTemplate instance)
        {
            if (Parent is EventTemplate)
                instance.Parent = (EventTemplate)Parent;
            else if (Parent is TimetableTemplate)
                instance.Timetable = (TimetableTemplate)Parent;
        }

        /// <summary>
        /// The rank that follows the highest one of the collection (1 when it is empty).
        /// </summary>
        public int NextRank()
        {
            return Count == 0 ? 1 : this.Max(x => x.Rank) + 1;
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DAEventTemplate(Context.Storage);
        }
    }
}
