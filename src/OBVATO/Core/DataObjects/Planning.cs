/*
 * Holds a planning tied to a matter, a timetable template and an optional responsible actor. Each
 * of the three is read lazily from its id, and the planning's activities and classification links
 * load as dependent collections on first use. Save and delete run through the base class first,
 * and only on success does SyncIndex bring the planning's index entry in line. A change of any of
 * the three ids drops the cached object and raises a change for it.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The planning of a matter made from a timetable template: the activities it scheduled from a
    /// reference date, the actor responsible for it, and whether the parties signed it.
    /// </summary>
    public class Planning : BusinessObject
    {
        private LazyBusinessObject<TimetableTemplate> m_Template;
        private LazyBusinessObject<Actor> m_ResponsibleActor;
        private LazyBusinessObject<Matter> m_Matter;
        private LazyBusinessObjectCollection<ActivityCollection> m_Activities;
        private LazyBusinessObjectCollection<ClassificationItemLinkCollection> m_Classifications;

        /// <summary>
        /// The entity the plannings are stored under.
        /// </summary>
        public static Enum Entity
        {
            // It is static, so the entity can be named without a Planning instance.
            get { return EventEntity.Planning; }
        }

        public Planning(Context context = null) : base(context)
        {
        }

        public Planning(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public Planning(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        protected override void Initialize()
        {
            base.Initialize();
            m_Template = new LazyBusinessObject<TimetableTemplate>(Singleton<TimetableTemplateCreator>.Instance, this, PlanningAttributes.TimetableTemplateId, false, Context);
            m_ResponsibleActor = new LazyBusinessObject<Actor>(Singleton<ActorCreator>.Instance, this, PlanningAttributes.ResponsibleActorId, false, Context);
            m_Matter = new LazyBusinessObject<Matter>(Singleton<MatterCreator>.Instance, this, PlanningAttributes.MatterId, false, Context);
            // The activities are those whose PlanningId holds this planning's id.
            m_Activities = CreateLazyDependency(Singleton<ActivityCollectionCreator>.Instance, ActivityAttributes.PlanningId);
            // Classification links are matched on their ObjectId against this planning's id.
            m_Classifications = CreateLazyDependency(Singleton<ClassificationItemLinkCollectionCreator>.Instance, ClassificationItemLinkAttributes.ObjectId);
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DAPlanning(Context.Storage);
        }

        public override Status DoSave()
        {
            Status status = base.DoSave();
            // A failed save leaves the index alone, and so does a planning marked deleted at this
            // point.
            if (status == Status.Success && !IsDeleted)
                SyncIndex();
            return status;
        }

        public override Status DoDelete()
        {
            Status status = base.DoDelete();
            // The index is synced only after base.DoDelete succeeds, so a failed delete leaves the
            // index entry as it was.
            if (status == Status.Success)
                SyncIndex();
            return status;
        }

        /// <summary>
        /// Brings the search index entry of the planning in line with it (removes it once deleted).
        /// </summary>
        internal void SyncIndex()
        {
            // Reads the index entry that has the planning's id. When that gives null, it starts a
            // new IndexedPlanning instead, so the first sync makes the entry.
            IndexedObject<Planning> entry = Singleton<IndexedPlanningCreator>.Instance.Create(Id, Context) ?? new IndexedPlanning(Context);
            entry.SyncFrom(this);
        }

        public override string ToString()
        {
            // Never returns null.
            return Name ?? string.Empty;
        }

        public int TemplateId
        {
            // A null attribute reads as 0.
            get { return Convert.ToInt32(Attributes[PlanningAttributes.TimetableTemplateId]); }
            set
            {
                // Only a real change drops the cached Template and raises a change for Template as
                // well.
                if (SetAttribute(PlanningAttributes.TimetableTemplateId, value))
                {
                    m_Template.Reset();
                    NotifyPropertyChanged(nameof(Template));
                }
            }
        }

        /// <summary>
        /// The timetable template the planning was made from.
        /// </summary>
        public TimetableTemplate Template
        {
            get { return m_Template.Value; }
            set { SetObjectProperty(nameof(Template), m_Template, value); }
        }

        /// <summary>
        /// The date the delays of the template count from.
        /// </summary>
        public DateTime ReferenceDate
        {
            // A missing date reads as DateTime.MinValue rather than null.
            get { return (Attributes[PlanningAttributes.ReferenceDate] as DateTime?).GetValueOrDefault(); }
            set { SetAttribute(PlanningAttributes.ReferenceDate, value); }
        }

        /// <summary>
        /// The parties agreed to the planning.
        /// </summary>
        public bool Signed
        {
            // A missing flag reads as false.
            get { return Convert.ToBoolean(Attributes[PlanningAttributes.Signed]); }
            set { SetAttribute(PlanningAttributes.Signed, value); }
        }

        public string Name
        {
            get { return Attributes[PlanningAttributes.Name] as string; }
            set { SetAttribute(PlanningAttributes.Name, value); }
        }

        public int? ResponsibleActorId
        {
            // A missing id reads as null here, while MatterId and TemplateId read a missing id as
            // 0.
            get { return Attributes[PlanningAttributes.ResponsibleActorId] as int?; }
            set
            {
                // Only a real change drops the cached actor and raises a change for
                // ResponsibleActor.
                if (SetNullableAttribute(PlanningAttributes.ResponsibleActorId, value))
                {
                    m_ResponsibleActor.Reset();
                    NotifyPropertyChanged(nameof(ResponsibleActor));
                }
            }
        }

        public Actor ResponsibleActor
        {
            get { return m_ResponsibleActor.Value; }
            set { SetObjectProperty(nameof(ResponsibleActor), m_ResponsibleActor, value); }
        }

        public int MatterId
        {
            get { return Convert.ToInt32(Attributes[PlanningAttributes.MatterId]); }
            set
            {
                // Only a real change drops the cached Matter and raises a change for Matter as
                // well.
                if (SetAttribute(PlanningAttributes.MatterId, value))
                {
                    m_Matter.Reset();
                    NotifyPropertyChanged(nameof(Matter));
                }
            }
        }

        public Matter Matter
        {
            get { return m_Matter.Value; }
            set { SetObjectProperty(nameof(Matter), m_Matter, value); }
        }

        /// <summary>
        /// The activities the planning scheduled.
        /// </summary>
        public ActivityCollection Activities
        {
            get { return m_Activities.Value; }
        }

        internal void SetLoadedActivities(ActivityCollection activities)
        {
            // Sets the dependency to a collection that was already read, so Activities returns it
            // instead of loading its own.
            m_Activities.Value = activities;
        }

        /// <summary>
        /// The classification items the planning is classified under.
        /// </summary>
        public ClassificationItemLinkCollection Classifications
        {
            get { return m_Classifications.Value; }
        }
    }
}
