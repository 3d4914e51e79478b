using System;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;

namespace OBVATO.Business.Model
{
    /// <summary>
    /// Edits one time entry of an activity (ActivityTime): the time spent and when; an entry the
    /// current user may not edit (another actor's beyond his timesheet restriction) is read-only.
    /// </summary>
    public class ActivityTimeModel : BusinessObjectModel
    {
        public ActivityTimeModel(ActivityTime time) : base(time)
        {
        }

        public ActivityTime ActivityTime
        {
            get { return Data as ActivityTime; }
        }

        /// <summary>
        /// The time spent, in hours.
        /// </summary>
        public decimal ElapsedTime
        {
            get { return ActivityTime.ElapsedTime; }
            set
            {
                if (ActivityTime.ElapsedTime != value)
                {
                    ActivityTime.ElapsedTime = value;
                    NotifyPropertyChanged(nameof(ElapsedTime));
                }
            }
        }

        public DateTime? OccurredOn
        {
            get { return ActivityTime.OccurredOn; }
            set
            {
                if (ActivityTime.OccurredOn != value)
                {
                    ActivityTime.OccurredOn = value;
                    NotifyPropertyChanged(nameof(OccurredOn));
                }
            }
        }

        /// <summary>
        /// A saved entry that the current user may not edit; a new entry is always editable.
        /// </summary>
        public bool ReadOnly
        {
            get
            {
                if (ActivityTime.IsNew || ActivityTime.Activity == null)
                    return false;
                string reason;
                return !BTActivity.CanEditActivityTime(ActivityTime, out reason, false);
            }
        }
    }
}
