/*
 * Connects the generic report base to classification data. GetDAInstance supplies a collector
 * built only from the context storage. CreateInstance wraps an attribute collection in a
 * ClassificationItemReportItem bound to the same context.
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
    public class ClassificationReport: BaseReport<ClassificationItemReportItem> {
        /// <summary>
        /// Creates the logger on first access and caches it in m_logger, under the name string
        /// given here.
        /// </summary>
        private Logger Log {
            get {
                if (m_logger == null) {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.CorpoMatterReport");
                }
                return m_logger;
            }
        }

        private Logger m_logger;

        public ClassificationReport(Context context) : base(context) {
        }

        #region Overrides

        internal override DataAccessCollector GetDAInstance() {
            // Only the storage is passed here. Unlike AddressReport, no culture language code goes
            // to this collector.
            return new DAClassificationReport(Context.Storage);
        }

        protected override ClassificationItemReportItem CreateInstance(JCAttributeCollection attributes) {
            return new ClassificationItemReportItem(attributes, Context);
        }

        #endregion
    }
}
