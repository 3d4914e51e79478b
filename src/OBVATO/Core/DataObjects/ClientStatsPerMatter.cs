/*
 * Sets up a per-matter client statistics report. Dates is passed to a new DAClientStatsPerMatter
 * built on Context.Storage. CreateInstance builds a ClientStatsDetailedItem from each attribute
 * collection it receives. Assigning a different range clears DataAccessInstance.
 */
using OBVATO.Utilities.Helpers;
using OBVATO.Utilities.Plugin;
using OBVATO.Utilities.Logging;
using OBVATO.Core.DataAccess;

using OBVATO.Utilities.Exceptions;
using System.Security;

namespace OBVATO.Core.DataObjects
{
    public class ClientStatsPerMatter : BaseReport<ClientStatsDetailedItem>
    {
        public ClientStatsPerMatter(Context context) : base(context) { }
        private DateRange m_Dates;
        public DateRange Dates
        {
            get
            {
                return m_Dates;
            }
            set
            {
                // An unchanged range leaves the collector in place. A new range drops it, because
                // it was set up with the old dates.
                if (this.m_Dates != value)
                {
                    this.m_Dates = value;
                    this.DataAccessInstance = null;
                }
            }
        }



        private int m_ReferenceClassificationId;
        /// <summary>
        /// Builds a new collector per call. The date range is the only parameter it is given.
        /// </summary>
        internal override DataAccessCollector GetDAInstance()
        {
            DAClientStatsPerMatter da = new DAClientStatsPerMatter(Context.Storage);

            da.Dates = this.Dates;
            return da;
        }

        /// <summary>
        /// Creates a detailed item that carries the attributes it receives and this report's
        /// Context.
        /// </summary>
        protected override ClientStatsDetailedItem CreateInstance(JCAttributeCollection attributes)
        {
            return new ClientStatsDetailedItem(attributes, this.Context);
        }

        /// <summary>
        /// The logger is looked up on first read only, then held in m_logger.
        /// </summary>
        private Logger Log
        {
            get
            {
                if (this.m_logger == null)
                {
                    this.m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.ClientStatsPerMatter");
                }

                return this.m_logger;
            }
        }
        private Logger m_logger;
    }
}
