/*
 * EventTemplate stores one event of a timetable template as attributes and lazy links. The
 * timetable, parent event, statutory holidays, activity definition and default state are single
 * objects read by their ids. Children and assignees are dependent collections. Parent and Children
 * use the same ParentId attribute, so an event's children are the events whose ParentId is its id,
 * which forms a tree. Id setters reset their lazy object and notify the object property.
 * AdjustedDelay is held in a plain field outside the attributes, so it lives only on this
 * instance.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// An event of a timetable (a template of activities planned for a matter): the activity it
    /// creates (its definition, description, default state, assignees), its date as a delay after
    /// the starting date of the planning (or of its parent event), moved by the date calculation
    /// off the days of its statutory holidays, and its length. Its children are planned after it.
    /// </summary>
    public class EventTemplate : BusinessObject, IRankableObject
    {
        private LazyBusinessObject<TimetableTemplate> m_Timetable;
        private LazyBusinessObject<EventTemplate> m_Parent;
        private LazyBusinessObject<StatutoryHolidays> m_StatutoryHolidays;
        private LazyBusinessObject<ActivityDefinition> m_ActivityDefinition;
        private LazyBusinessObject<ClassificationItem> m_DefaultActivityState;
        private LazyBusinessObjectCollection<EventTemplateCollection> m_Children;
        private LazyBusinessObjectCollection<EventTAssigneeCollection> m_Assignees;
        private LocalizableString m_Description;
        /// <summary>
        /// This stays null until AdjustedDelay is set. The setter only takes a decimal, so once set
        /// it cannot go back to null, and Delay no longer shows through.
        /// </summary>
        private decimal? m_AdjustedDelay;

        public EventTemplate(Context context = null) : base(context)
        {
        }

        public EventTemplate(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public EventTemplate(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        protected override void Initialize()
        {
            base.Initialize();
            m_Timetable = new LazyBusinessObject<TimetableTemplate>(Singleton<TimetableTemplateCreator>.Instance, this, EventTemplateAttributes.TimetableeId, false, Context);
            m_Parent = new LazyBusinessObject<EventTemplate>(Singleton<EventTemplateCreator>.Instance, this, EventTemplateAttributes.ParentId, false, Context);
            m_StatutoryHolidays = new LazyBusinessObject<StatutoryHolidays>(Singleton<StatutoryHolidaysCreator>.Instance, this, EventTemplateAttributes.StatutoryHolidaysId, false, Context);
            m_ActivityDefinition = new LazyBusinessObject<ActivityDefinition>(Singleton<ActivityDefinitionCreator>.Instance, this, EventTemplateAttributes.ActivityDefinitionId, false, Context);
            m_DefaultActivityState = new LazyBusinessObject<ClassificationItem>(Singleton<ClassificationItemCreator>.Instance, this, EventTemplateAttributes.DefaultActivityStateId, false, Context);
            // Children are matched on their ParentId, the same attribute Parent reads, and
            // assignees on their EventTemplateId.
            m_Children = CreateLazyDependency(Singleton<EventTemplateCollectionCreator>.Instance, EventTemplateAttributes.ParentId);
            m_Assignees = CreateLazyDependency(Singleton<EventTAssigneeCollectionCreator>.Instance, EventTAssigneeAttributes.EventTemplateId);
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DAEventTemplate(Context.Storage);
        }

        public override string ToString()
        {
            // Without a description, the event shows as an empty string.
            return Description?.Value ?? string.Empty;
        }

        #region Properties

        public int TimetableeId
        {
            get { return Convert.ToInt32(Attributes[EventTemplateAttributes.TimetableeId]); }
            set
            {
                // As for the other ids, a reported change resets the lazy timetable and notifies
                // Timetable.
                if (SetAttribute(EventTemplateAttributes.TimetableeId, value))
                {
                    m_Timetable.Reset();
                    NotifyPropertyChanged(nameof(Timetable));
                }
            }
        }

        /// <summary>
        /// The timetable of the event.
        /// </summary>
        public TimetableTemplate Timetable
        {
            get { return m_Timetable.Value; }
            set { SetObjectProperty(nameof(Timetable), m_Timetable, value); }
        }

        /// <summary>
        /// The event after which this one is planned (null at the top of the timetable).
        /// </summary>
        public EventTemplate Parent
        {
            // This class offers no ParentId property, so the parent is changed through this
            // setter.
            get { return m_Parent.Value; }
            set { SetObjectProperty(nameof(Parent), m_Parent, value); }
        }

        public EventTemplateCollection Children
        {
            get { return m_Children.Value; }
        }

        public EventTAssigneeCollection Assignees
        {
            get { return m_Assignees.Value; }
        }

        /// <summary>
        /// The description of the activity, a string of the event_template_description list.
        /// </summary>
        public LocalizableString Description
        {
            get
            {
                // The description is looked up from the event_template_description list and
                // cached. With no stored id the result is null, and the lookup is retried at each
                // read.
                if (m_Description == null && Attributes[EventTemplateAttributes.Description] != null)
                    m_Description = Singleton<LocalizableStringManager>.Instance.GetLocalizableString("event_template_description", Convert.ToInt32(Attributes[EventTemplateAttributes.Description]), Context);
                return m_Description;
            }
            // m_Description is passed by ref so SetAttribute can keep the cached string in step
            // with the stored id.
            set { SetAttribute(EventTemplateAttributes.Description, value, ref m_Description); }
        }

        public EventType Type
        {
            // The cast accepts any stored int, and a missing value reads as 0.
            get { return (EventType)Convert.ToInt32(Attributes[EventTemplateAttributes.Type]); }
            set { SetAttribute(EventTemplateAttributes.Type, (int)value); }
        }

        public string EventCode
        {
            get { return Attributes[EventTemplateAttributes.EventCode] as string; }
            set { SetAttribute(EventTemplateAttributes.EventCode, value); }
        }

        /// <summary>
        /// The time between the starting date and the event, in DelayUnit.
        /// </summary>
        public decimal Delay
        {
            // A missing delay reads as 0. The conversion uses the invariant culture, so a stored
            // text such as 1.5 reads as 1.5 whatever the current culture.
            get { return Attributes[EventTemplateAttributes.Delay] == null ? 0 : Convert.ToDecimal(Attributes[EventTemplateAttributes.Delay], System.Globalization.CultureInfo.InvariantCulture); }
            set { SetAttribute(EventTemplateAttributes.Delay, value); }
        }

        /// <summary>
        /// The delay used to date the event: Delay, unless another one is given (a timetable
        /// brought in from a package); 0 marks the anchor date of the timetable.
        /// </summary>
        public decimal AdjustedDelay
        {
            // With no adjustment, Delay shows through: Delay 10 reads 10, and after setting 4 it
            // reads 4 even if Delay later changes.
            get { return m_AdjustedDelay ?? Delay; }
            set
            {
                // The comparison is against the field, not the property. With the field null and
                // Delay at 10, setting 10 still stores it and raises a change.
                if (m_AdjustedDelay != value)
                {
                    m_AdjustedDelay = value;
                    NotifyPropertyChanged(nameof(AdjustedDelay));
                }
            }
        }

        public TimeUnits DelayUnit
        {
            // Missing units read as the TimeUnits value 0.
            get { return (TimeUnits)Convert.ToInt32(Attributes[EventTemplateAttributes.DelayUnit]); }
            set { SetAttribute(EventTemplateAttributes.DelayUnit, (int)value); }
        }

        public DateCalculationMethods DateCalculation
        {
            // This uses the same cast as Type: the stored int selects the calculation method, and
            // a missing value gives 0.
            get { return (DateCalculationMethods)Convert.ToInt32(Attributes[EventTemplateAttributes.DateCalculation]); }
            set { SetAttribute(EventTemplateAttributes.DateCalculation, (int)value); }
        }

        public decimal Length
        {
            // Length is read like Delay: 0 when missing, with invariant-culture conversion.
            get { return Attributes[EventTemplateAttributes.Length] == null ? 0 : Convert.ToDecimal(Attributes[EventTemplateAttributes.Length], System.Globalization.CultureInfo.InvariantCulture); }
            set { SetAttribute(EventTemplateAttributes.Length, value); }
        }

        public TimeUnits LengthUnit
        {
            get { return (TimeUnits)Convert.ToInt32(Attributes[EventTemplateAttributes.LengthUnit]); }
            set { SetAttribute(EventTemplateAttributes.LengthUnit, (int)value); }
        }

        public bool AllDay
        {
            // No stored flag reads as false.
            get { return Convert.ToBoolean(Attributes[EventTemplateAttributes.AllDay]); }
            set { SetAttribute(EventTemplateAttributes.AllDay, value); }
        }

        public int StatutoryHolidaysId
        {
            get { return Convert.ToInt32(Attributes[EventTemplateAttributes.StatutoryHolidaysId]); }
            set
            {
                // A changed holidays id resets the lazy holidays and notifies StatutoryHolidays.
                if (SetAttribute(EventTemplateAttributes.StatutoryHolidaysId, value))
                {
                    m_StatutoryHolidays.Reset();
                    NotifyPropertyChanged(nameof(StatutoryHolidays));
                }
            }
        }

        public StatutoryHolidays StatutoryHolidays
        {
            get { return m_StatutoryHolidays.Value; }
            set { SetObjectProperty(nameof(StatutoryHolidays), m_StatutoryHolidays, value); }
        }

        public int ActivityDefinitionId
        {
            get { return Convert.ToInt32(Attributes[EventTemplateAttributes.ActivityDefinitionId]); }
            set
            {
                // The same pattern applies to the activity definition.
                if (SetAttribute(EventTemplateAttributes.ActivityDefinitionId, value))
                {
                    m_ActivityDefinition.Reset();
                    NotifyPropertyChanged(nameof(ActivityDefinition));
                }
            }
        }

        public ActivityDefinition ActivityDefinition
        {
            get { return m_ActivityDefinition.Value; }
            set { SetObjectProperty(nameof(ActivityDefinition), m_ActivityDefinition, value); }
        }

        /// <summary>
        /// The state the activity starts in (an item of the activity statuses).
        /// </summary>
        public ClassificationItem DefaultActivityState
        {
            // There is no DefaultActivityStateId property, so the state changes through this
            // setter.
            get { return m_DefaultActivityState.Value; }
            set { SetObjectProperty(nameof(DefaultActivityState), m_DefaultActivityState, value); }
        }

        public int Rank
        {
            // Rank is kept under the shared RankAttributes.Rank attribute, and a missing rank
            // reads as 0.
            get { return Convert.ToInt32(Attributes[RankAttributes.Rank]); }
            set { SetAttribute(RankAttributes.Rank, value); }
        }

        #endregion
    }
}
