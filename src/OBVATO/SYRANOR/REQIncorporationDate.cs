/*
 * Holds the incorporation date choice: either the filing date, with IsDateOfFiling true and Date
 * null, or a specific Date. For a specific Date, the time is kept as an "HH:mm" Hour string. The
 * Date and IsDateOfFiling setters update each other to keep the two states exclusive. ValidateDate
 * checks only a specific date: it rejects one on today's date and one more than a minute in the
 * past.
 */
using System;

namespace OBVATO.SYRANOR
{
    using System;
    using OBVATO.Core.DataObjects;
    using OBVATO.Utilities.Resources;
    using OBVATO.SYRANOR.Resources;

    public class REQIncorporationDate : REQObject
    {
        #region Members

        private DateTime? m_Date;
        private bool m_IsDateOfFiling;
        private string m_Hour;

        #endregion

        public REQIncorporationDate()
        {
            // Setting Date first stores the current time and turns IsDateOfFiling off. Setting
            // IsDateOfFiling true afterwards clears Date and Hour, so a new object starts in
            // filing-date mode with Date null.
            Date = DateTime.Now;
            IsDateOfFiling = true;
        }

        protected override void InitializeValidationManager()
        {
            base.InitializeValidationManager();
            ValidationManager.Register("Date", ValidateDate);
        }

        public void ValidateDate(ValidationResult result)
        {
            // Hour is filled whenever Date has a value, so any Date falling on today's date takes
            // this branch.
            if (!IsDateOfFiling && Date.HasValue && Date.Value.Date == DateTime.Now.Date && !string.IsNullOrEmpty(Hour))    
            {
                result.ErrorMessage = SYRANORStrings.IncorporationDateHasHour;
            }
            else if (!IsDateOfFiling && DateIntervalMinutes < -1) // > 1 Minute que maintenant
            {
                // Example: a Date two days ago gives an interval of about -2880 minutes, below -1,
                // so this error is set; a future Date gives a positive interval and passes.
                result.ErrorMessage = SYRANORStrings.IncorporationDateGreatherThanNow;
            }
        }

        public DateTime? Date
        {
            get { return m_Date; }
            set
            {
                m_Date = value;

                if (!value.HasValue)
                {
                    m_Hour = null;
                }
                else
                {
                    // Any non-null date switches to specific-date mode. Setting IsDateOfFiling to
                    // false leaves Date alone, so the two setters don't loop.
                    IsDateOfFiling = false;
                    // Hour is derived from Date in 24-hour form, e.g. "14:05", and has no setter
                    // of its own.
                    m_Hour = Convert.ToDateTime(m_Date).ToString("HH:mm");
                }
                NotifyPropertyChanged("Date");
            }
        }

        public bool IsDateOfFiling
        {
            get { return m_IsDateOfFiling; }
            set
            {
                m_IsDateOfFiling = value;

                if (value)
                {
                    Date = null;
                }
                NotifyPropertyChanged("IsDateOfFiling");
            }
        }

        public string Hour
        {
            get
            {
                return m_Hour;
            }
        }

        private double DateIntervalMinutes
        {
            get
            {
                // With no Date the interval is 0, which never reaches the -1 threshold.
                if (!Date.HasValue)
                {
                    return 0;
                }
                return (Convert.ToDateTime(Date) - DateTime.Now).TotalMinutes;
            }
        }
    }
}
