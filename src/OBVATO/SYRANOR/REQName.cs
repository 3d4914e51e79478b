using System;
using OBVATO.Core.DataObjects;

namespace OBVATO.SYRANOR
{
    /// <summary>
    /// EN : Represent a SYRANOR Name.
    /// </summary>
    public class REQName : REQObject
    {
        /// <summary>
        /// EN : Holds the End Date
        /// </summary>
        private DateTime? m_End;

        /// <summary>
        /// EN: Holds the parsed End Date.
        /// </summary>
        private DateTime m_ParsedEnd;

        /// <summary>
        /// EN: Holds the Start Date text.
        /// </summary>
        private string m_StartDate;

        /// <summary>
        /// EN: Holds the Start Date
        /// </summary>
        private DateTime? m_Start;

        /// <summary>
        /// EN: Holds the parsed Start Date.
        /// </summary>
        private DateTime m_ParsedStart;

        /// <summary>
        /// EN : Class constructor
        /// </summary>
        public REQName()
        {
        }

        /// <summary>
        /// EN : Gets or sets the end date.
        /// </summary>
        public DateTime? End
        {
            get { return this.m_End; }
            set
            {
                // Only changes the field when the value differs, but notification fires on every
                // set, even when the value is unchanged.
                if (this.m_End != value)
                {
                    this.m_End = value;
                }

                this.NotifyPropertyChanged("End");
            }
        }

        /// <summary>
        /// EN : Gets or sets the official name.
        /// </summary>
        public string OfficialName
        {
            get;
            set;
        }

        /// <summary>
        /// EN : Gets or sets the other versions name.
        /// </summary>
        public string OtherVersionOfficialName
        {
            get;
            set;
        }

        /// <summary>
        /// EN : Gets the start date.
        /// </summary>
        public string StartDate
        {
            // Read-only: nothing in this class assigns m_StartDate, so it stays null unless set
            // from outside this code.
            get { return this.m_StartDate; }
        }

        /// <summary>
        /// EN : Gets or sets the start date.
        /// </summary>
        public DateTime? Start
        {
            get { return this.m_Start; }
            set
            {
                // Same pattern as End: the field is written only on change, and
                // NotifyPropertyChanged runs on every assignment.
                if (this.m_Start != value)
                {
                    this.m_Start = value;
                }

                this.NotifyPropertyChanged("Start");
            }
        }

        /// <summary>
        /// EN : Gets or sets whether the SYRANOR gave an invalid date format.
        /// </summary>
        public bool InvalidDateFormatBySYRANOR
        {
            // Set when the register's date text could not be read; CheckWarnings on the profile
            // turns it into a warning.
            get;
            set;
        }

        /// <summary>
        /// EN : Gets or sets the status of the name.
        /// </summary>
        public string Status
        {
            get;
            set;
        }
    }
}
