/*
 * Represents a report of other-name rows. GetDAInstance creates the DAOtherNameReport collector
 * from the context storage and the context culture's two-letter language code. CreateInstance
 * wraps each loaded attribute collection in an OtherNameReportItem that shares the report's
 * context.
 */
using OBVATO.Core;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Filter;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataObjects
{
    public class OtherNameReport : BaseReport<OtherNameReportItem>
    {
        private string m_language;
        public OtherNameReport(Context context)
            : base(context)
        {
        }

        private Logger Log
        {
            get
            {
                // The logger is fetched once and cached in m_logger for later reads.
                if (this.m_logger == null)
                {
                    this.m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.OtherNameReport");
                }
                return this.m_logger;
            }
        }


        #region overrides

        internal override DataAccessCollector GetDAInstance()
        {
            // The language comes from Context.Culture each time a collector is created, so a
            // culture change affects only collectors built afterwards.
            return new DAOtherNameReport(Context.Storage, Context.Culture.TwoLetterISOLanguageName);
        }

        protected override OtherNameReportItem CreateInstance(JCAttributeCollection attributes)
        {
            return new OtherNameReportItem(attributes, Context);
        }

        private Logger m_logger;
        #endregion
    }
}
