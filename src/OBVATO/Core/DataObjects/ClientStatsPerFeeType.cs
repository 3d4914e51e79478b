/*
 * Sets up a per-fee-type client statistics report. GetDAInstance gives a new
 * DAClientStatsPerFeeType, built on Context.Storage, the culture's two-letter language code and
 * the report's Dates. CreateInstance wraps each attribute collection it receives as a
 * ClientStatsAggregateItem. Changing Dates clears DataAccessInstance.
 */
using OBVATO.Utilities.Helpers;
using OBVATO.Utilities.Plugin;
using OBVATO.Utilities.Logging;
using OBVATO.Core.DataAccess;

using OBVATO.Utilities.Exceptions;
using System.Security;

namespace OBVATO.Core.DataObjects
{
    public class ClientStatsPerFeeType : BaseReport<ClientStatsAggregateItem>
    {
        public ClientStatsPerFeeType(Context context) : base(context) { }

        private DateRange m_Dates;
        public DateRange Dates
        {
            get
            {
                return m_Dates;
            }
            set
            {
                // The collector is dropped only when a different range is assigned. Assigning the
                // same range keeps it.
                if (this.m_Dates != value)
                {
                    this.m_Dates = value;
                    this.DataAccessInstance = null;
                }
            }
        }


        private int m_GroupByClassificationId;
        /// <summary>
        /// Language is read from Context.Culture at the time of the call, so a culture change
        /// affects collectors built afterwards.
        /// </summary>
        internal override DataAccessCollector GetDAInstance()
        {
            DAClientStatsPerFeeType da = new DAClientStatsPerFeeType(Context.Storage);
            // For example, a culture of fr-FR gives "fr".
            da.Language = Context.Culture.TwoLetterISOLanguageName;
            da.Dates = this.Dates;
            return da;
        }

        /// <summary>
        /// Each aggregate item is built from the attributes it receives plus this report's Context.
        /// </summary>
        protected override ClientStatsAggregateItem CreateInstance(JCAttributeCollection attributes)
        {
            return new ClientStatsAggregateItem(attributes, this.Context);
        }

        /// <summary>
        /// Fetches the logger on first access and reuses the cached m_logger from then on.
        /// </summary>
        private Logger Log
        {
            get
            {
                if (this.m_logger == null)
                {
                    this.m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.ClientStatsPerFeeType");
                }

                return this.m_logger;
            }
        }
        private Logger m_logger;
    }
}
