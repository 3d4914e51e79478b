/*
 * Connects the generic report base to address data. GetDAInstance builds the data-access collector
 * from the context's storage and culture. CreateInstance wraps an attribute collection in an
 * AddressReportItem bound to the same context.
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
    public class AddressReport: BaseReport<AddressReportItem> {
        private string m_language;

        /// <summary>
        /// Creates the logger on first access and caches it in m_logger, so later reads reuse one
        /// instance.
        /// </summary>
        private Logger Log {
            get {
                if (m_logger == null) {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.AddressReport");
                }
                return m_logger;
            }
        }

        private Logger m_logger;

        public AddressReport(Context context) : base(context) {
        }

        #region Overrides

        internal override DataAccessCollector GetDAInstance() {
            // Unlike the classification and history reports, this collector also gets the
            // two-letter ISO language code of the context culture, for example "en" for an English
            // culture.
            return new DAAddressReport(Context.Storage, Context.Culture.TwoLetterISOLanguageName);
        }

        protected override AddressReportItem CreateInstance(JCAttributeCollection attributes) {
            return new AddressReportItem(attributes, Context);
        }

        #endregion
    }
}
