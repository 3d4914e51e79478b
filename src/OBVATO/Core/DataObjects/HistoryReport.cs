/*
 * Connects the generic report base to history (action log) data. GetDAInstance builds a collector
 * from the context storage. CreateInstance wraps an attribute collection in a HistoryReportItem
 * bound to the same context.
 */
using OBVATO.Core.Filter;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Core;
using OBVATO.Utilities.Logging;
using System.Resources;
using Newtonsoft.Json.Serialization;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using OBVATO.Classes;

namespace OBVATO.Core.DataObjects {
    public class HistoryReport: BaseReport<HistoryReportItem> {
        /// <summary>
        /// Creates the logger on first access and caches it in m_logger.
        /// </summary>
        private Logger Log {
            get {
                if (m_logger == null) {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.HistoryReport");
                }
                return m_logger;
            }
        }

        private Logger m_logger;

        /// <summary>
        /// Holds the same value, "username", that HistoryReportFilters uses for its user filter key
        /// and table alias.
        /// </summary>
        public const string c_UserAlias = "username";

        public HistoryReport(Context context) : base(context) {
        }

        #region Overrides

        internal override DataAccessCollector GetDAInstance() {
            return new DAHistoryReport(Context.Storage);
        }

        protected override HistoryReportItem CreateInstance(JCAttributeCollection attributes) {
            return new HistoryReportItem(attributes, Context);
        }

        #endregion
    }
}
