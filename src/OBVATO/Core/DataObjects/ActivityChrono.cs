/*
 * Keeps the stopwatch state of a time entry or an activity as plain attributes: an Active flag,
 * the hours already counted and the time of the last start. The total elapsed time is not computed
 * here; only its parts are stored. Both links are optional ids with lazily resolved objects, and
 * changing an id clears its resolved object and announces the change of the object property.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The stopwatch of a time entry: while Active, the time since LastActivation adds to the time
    /// already counted (TimeOffset, in hours).
    /// </summary>
    public class ActivityChrono : BusinessObject
    {
        /// <summary>
        /// Both links may be absent: their ids are int? and null means the chrono is not tied to
        /// that object.
        /// </summary>
        private LazyBusinessObject<ActivityTime> m_TimeEntry;
        private LazyBusinessObject<Activity> m_Activity;

        public ActivityChrono(Context context = null) : base(context)
        {
        }

        public ActivityChrono(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public ActivityChrono(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        protected override void Initialize()
        {
            // The holders are built after base initialization because the link properties below
            // depend on them.
            base.Initialize();
            m_TimeEntry = new LazyBusinessObject<ActivityTime>(Singleton<ActivityTimeCreator>.Instance, this, ActivityChronoAttributes.TimeEntryId, false, Context);
            m_Activity = new LazyBusinessObject<Activity>(Singleton<ActivityCreator>.Instance, this, ActivityChronoAttributes.ActivityId, false, Context);
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DAActivityChrono(Context.Storage);
        }

        public int? TimeEntryId
        {
            // The as int? cast returns null when the attribute holds no int, so an unset link
            // reads as null instead of throwing.
            get { return Attributes[ActivityChronoAttributes.TimeEntryId] as int?; }
            set
            {
                // SetNullableAttribute reports whether the value changed; only then is the cached
                // TimeEntry dropped and its change announced.
                if (SetNullableAttribute(ActivityChronoAttributes.TimeEntryId, value))
                {
                    m_TimeEntry.Reset();
                    NotifyPropertyChanged(nameof(TimeEntry));
                }
            }
        }

        public ActivityTime TimeEntry
        {
            get { return m_TimeEntry.Value; }
            set { SetObjectProperty(nameof(TimeEntry), m_TimeEntry, value); }
        }

        public int? ActivityId
        {
            get { return Attributes[ActivityChronoAttributes.ActivityId] as int?; }
            set
            {
                // Same rule for the activity link: a changed id clears the resolved Activity and
                // notifies it.
                if (SetNullableAttribute(ActivityChronoAttributes.ActivityId, value))
                {
                    m_Activity.Reset();
                    NotifyPropertyChanged(nameof(Activity));
                }
            }
        }

        public Activity Activity
        {
            get { return m_Activity.Value; }
            set { SetObjectProperty(nameof(Activity), m_Activity, value); }
        }

        public bool Active
        {
            // Convert.ToBoolean reads a null attribute as false, so a new chrono counts as
            // stopped.
            get { return Convert.ToBoolean(Attributes[ActivityChronoAttributes.Active]); }
            // Stores the flag alone; TimeOffset and LastActivation stay as they are and must be
            // set along with it.
            set { SetAttribute(ActivityChronoAttributes.Active, value); }
        }

        /// <summary>
        /// The hours counted before LastActivation.
        /// </summary>
        public decimal TimeOffset
        {
            // Convert.ToDecimal turns a null attribute into 0, so an unset offset means no hours.
            // Example: a chrono stopped after 1.5 hours and started again keeps 1.5 here, while
            // LastActivation marks the new start.
            get { return Convert.ToDecimal(Attributes[ActivityChronoAttributes.TimeOffset]); }
            set { SetAttribute(ActivityChronoAttributes.TimeOffset, value); }
        }

        public DateTime? LastActivation
        {
            // Null when no start time is stored, read with the same as cast as the link ids.
            get { return Attributes[ActivityChronoAttributes.LastActivation] as DateTime?; }
            set { SetNullableAttribute(ActivityChronoAttributes.LastActivation, value); }
        }
    }
}
