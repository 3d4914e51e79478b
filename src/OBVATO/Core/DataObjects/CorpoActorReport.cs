/*
 * Represents a report of corporate-actor rows. GetDAInstance builds the data-access collector from
 * the context's storage and the two-letter language of the context culture. CreateInstance wraps
 * each loaded attribute collection in a CorpoActorReportItem that shares the same context.
 * Everything else comes from BaseReport.
 */
using OBVATO.Core;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Filter;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataObjects
{
    public class CorpoActorReport : BaseReport<CorpoActorReportItem>
    {
        private string m_language;
        private int m_corpoId;

        public CorpoActorReport(Context context)
            : base(context)
        {
        }

        private Logger Log
        {
            get
            {
                // Creates the logger on first use and caches it in m_logger, so later reads return
                // the same instance.
                if (this.m_logger == null)
                {
                    this.m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.CorpoActorReport");
                }
                return this.m_logger;
            }
        }


        #region overrides

        internal override DataAccessCollector GetDAInstance()
        {
            // TwoLetterISOLanguageName gives the neutral language code of the context culture, for
            // example "en" for en-CA. The collector therefore depends on Context.Culture being set
            // before loading.
            return new DACorpoActorReport(Context.Storage, Context.Culture.TwoLetterISOLanguageName);
        }

        protected override CorpoActorReportItem CreateInstance(JCAttributeCollection attributes)
        {
            return new CorpoActorReportItem(attributes, Context);
        }

        private Logger m_logger;
        #endregion
    }
}
