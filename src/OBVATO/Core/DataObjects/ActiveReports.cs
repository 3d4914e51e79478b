using System;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// object that loads all Active Reports against a specific data source (matter/client/etc)
    /// </summary>
    public class ARSummaryReport : BaseReport<ARSummaryReportItem>
    {
        /// <summary>
        /// Null means results are not limited by date.
        /// </summary>
        private DateTime? m_LimitDate = null;
        private Logger m_logger;
        private Logger Log { get { if (m_logger == null) m_logger = Logger.GetLogger(typeof(ARSummaryReport).FullName); return m_logger; } }

        public ARSummaryReport(Context context): base(context) { }

        public DateTime? LimitDate
        {
            get => m_LimitDate;
            set
            {
                if (m_LimitDate != value)
                {
                    m_LimitDate = value;
                    // Changing the limit drops the cached data access object, so the next use
                    // builds one through GetDAInstance carrying the new date.
                    DataAccessInstance = null;
                }
            }
        }

        internal override DataAccessCollector GetDAInstance()
        {
            // The date is copied when the object is built, so later changes reach the query only
            // through the reset in the setter.
            return new DAARSummaryReport(Context.Storage) { LimitDate = LimitDate };
        }

        protected override ARSummaryReportItem CreateInstance(JCAttributeCollection attributes)
        {
            return new ARSummaryReportItem(attributes, Context);
        }
    }

    /// <summary>
    /// reports the users access to matters
    /// </summary>
    public class MatterAccessReport : BaseReport<MatterAccessReportItem>
    {
        private Logger m_logger;
        private Logger Log { get { if (m_logger == null) m_logger = Logger.GetLogger(typeof(MatterAccessReport).FullName); return m_logger; } }

        public MatterAccessReport(Context context)
            : base(context)
        { }

        /// <summary>
        /// gets/sets whether or not to include restricted matters
        /// </summary>
        public bool IncludeRestricted { get; set; }

        /// <summary>
        /// gets/sets the last modified date do limit results to those matters changed since that time
        /// </summary>
        public System.DateTime? SinceLastModifiedDate { get; set; }

        /// <summary>
        /// returns the maximum last modification date for matters
        /// </summary>
        /// <returns></returns>
        public System.DateTime? GetLastModifiedDate()
        {
            // Returns null when the data access object is not a DAMatterAccessReport.
            if (DataAccessInstance is DAMatterAccessReport loc_da)
            { return loc_da.GetLastModifiedDate(); }
            else
            { return null; }
        }

        internal override DataAccessCollector GetDAInstance()
        {
            return new DAMatterAccessReport (Context.Storage)
            {
                IncludeRestricted = this.IncludeRestricted,
                SinceLastModifiedDate = this.SinceLastModifiedDate
            };
        }

        protected override MatterAccessReportItem CreateInstance(JCAttributeCollection attributes)
        {
            return new MatterAccessReportItem(attributes, Context);
        }
    }
}
