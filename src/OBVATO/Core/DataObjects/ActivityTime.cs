using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// A time entry of an activity: the time an actor spent on it (in hours), when, and the fee
    /// (hourly rate) the time is billed at; the rate is kept with the entry, so a later change of
    /// the fee does not change work already entered.
    /// </summary>
    public class ActivityTime : BusinessObject
    {
        private LazyBusinessObject<Activity> m_Activity;
        private LazyBusinessObject<Actor> m_Actor;
        private LazyBusinessObject<Fee> m_Fee;

        public ActivityTime(Context context = null) : base(context)
        {
        }

        public ActivityTime(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public ActivityTime(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        protected override void Initialize()
        {
            base.Initialize();
            m_Activity = new LazyBusinessObject<Activity>(Singleton<ActivityCreator>.Instance, this, ActivityTimeAttributes.ActivityId, false, Context);
            m_Actor = new LazyBusinessObject<Actor>(Singleton<ActorCreator>.Instance, this, ActivityTimeAttributes.ActorId, false, Context);
            m_Fee = new LazyBusinessObject<Fee>(Singleton<FeeCreator>.Instance, this, ActivityTimeAttributes.FeeId, false, Context);
        }

        internal void SetLoadedActivity(Activity value)
        {
            m_Activity.Value = value;
        }

        internal void SetLoadedActor(Actor value)
        {
            m_Actor.Value = value;
        }

        internal void SetLoadedFee(Fee value)
        {
            m_Fee.Value = value;
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DAActivityTime(Context.Storage);
        }

        /// <summary>
        /// The time sheet reads the indexed time sheet (indexed_data.timesheet): the entry's row
        /// follows each save and delete.
        /// </summary>
        public override Status DoSave()
        {
            Status saved = base.DoSave();
            if (saved == Status.Success && !IsDeleted)
                saved = IndexedTimesheet.SyncFrom(this);
            return saved;
        }

        public override Status DoDelete()
        {
            Status status = base.DoDelete();
            if (status == Status.Success)
                status = IndexedTimesheet.SyncFrom(this);
            return status;
        }

        public int ActivityId
        {
            get { return Convert.ToInt32(Attributes[ActivityTimeAttributes.ActivityId]); }
            set
            {
                if (SetAttribute(ActivityTimeAttributes.ActivityId, value))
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

        public int ActorId
        {
            get { return Convert.ToInt32(Attributes[ActivityTimeAttributes.ActorId]); }
            set
            {
                if (SetAttribute(ActivityTimeAttributes.ActorId, value))
                {
                    m_Actor.Reset();
                    NotifyPropertyChanged(nameof(Actor));
                }
            }
        }

        public Actor Actor
        {
            get { return m_Actor.Value; }
            set { SetObjectProperty(nameof(Actor), m_Actor, value); }
        }

        /// <summary>
        /// The time spent, in hours.
        /// </summary>
        public decimal ElapsedTime
        {
            get { return Convert.ToDecimal(Attributes[ActivityTimeAttributes.ElapsedTime]); }
            set { SetAttribute(ActivityTimeAttributes.ElapsedTime, value); }
        }

        public DateTime? OccurredOn
        {
            get { return Attributes[ActivityTimeAttributes.OccurredOn] as DateTime?; }
            set { SetNullableAttribute(ActivityTimeAttributes.OccurredOn, value); }
        }

        /// <summary>
        /// The fee the time is billed at; choosing another fee takes its rate.
        /// </summary>
        public int? FeeId
        {
            get { return Attributes[ActivityTimeAttributes.FeeId] as int?; }
            set
            {
                if (SetNullableAttribute(ActivityTimeAttributes.FeeId, value))
                {
                    m_Fee.Reset();
                    NotifyPropertyChanged(nameof(Fee));
                    FeeRate = Fee != null ? Fee.Amount : decimal.Zero;
                }
            }
        }

        public Fee Fee
        {
            get { return m_Fee.Value; }
            set
            {
                if (SetObjectProperty(nameof(Fee), m_Fee, value))
                    FeeRate = value != null ? value.Amount : decimal.Zero;
            }
        }

        /// <summary>
        /// The hourly rate of the time.
        /// </summary>
        public decimal FeeRate
        {
            get { return Convert.ToDecimal(Attributes[ActivityTimeAttributes.FeeRate]); }
            set { SetAttribute(ActivityTimeAttributes.FeeRate, value); }
        }
    }
}
