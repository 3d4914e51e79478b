/*
 * Sets up a per-classification client statistics report. GroupByClassificationId and Dates hold
 * its parameters. GetDAInstance passes them, with the culture's language code, to a new
 * DAClientStatsPerClassification built on Context.Storage. CreateInstance wraps each attribute
 * collection it receives as a ClientStatsAggregateItem.
 */
using OBVATO.Utilities.Helpers;
using OBVATO.Utilities.Plugin;
using OBVATO.Utilities.Logging;
using OBVATO.Core.DataAccess;

using OBVATO.Utilities.Exceptions;
using System.Security;

namespace OBVATO.Core.DataObjects
{
    public class ClientStatsPerClassification : BaseReport<ClientStatsAggregateItem>
    {
        public ClientStatsPerClassification(Context context) : base(context) { }

        private int m_GroupByClassificationId;
        public int GroupByClassificationId
        {
            get
            {
                return m_GroupByClassificationId;
            }
            set
            {
                // Only a differing value clears DataAccessInstance, so reassigning the current id
                // keeps the held collector.
                if (this.m_GroupByClassificationId != value)
                {
                    this.m_GroupByClassificationId = value;
                    this.DataAccessInstance = null;
                }
            }
        }
        private DateRange m_Dates;
        public DateRange Dates
        {
            get
            {
                return m_Dates;
            }
            set
            {
                // As with the group id, a new range replaces the old one and drops the collector
                // that was set up with it.
                if (this.m_Dates != value)
                {
                    this.m_Dates = value;
                    this.DataAccessInstance = null;
                }
            }
        }

        /// <summary>
        /// Builds a new collector on each call and copies this report's current parameters onto it.
        /// </summary>
        internal override DataAccessCollector GetDAInstance()
        {
            DAClientStatsPerClassification da = new DAClientStatsPerClassification(Context.Storage);
            da.GroupByClassificationId = this.GroupByClassificationId;
            // TwoLetterISOLanguageName yields a short code, e.g. "en" for an en-GB culture, rather
            // than the full culture name.
            da.Language = Context.Culture.TwoLetterISOLanguageName;
            da.Dates = this.Dates;
            return da;
        }

        protected override ClientStatsAggregateItem CreateInstance(JCAttributeCollection attributes)
        {
            return new ClientStatsAggregateItem(attributes, this.Context);
        }

        /// <summary>
        /// Creates the logger on first read and stores it in m_logger, so every later read returns
        /// the same instance.
        /// </summary>
        private Logger Log
        {
            get
            {
                if (this.m_logger == null)
                {
                    this.m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.ClientStatsPerClassification");
                }

                return this.m_logger;
            }
        }
        private Logger m_logger;
    }
}
