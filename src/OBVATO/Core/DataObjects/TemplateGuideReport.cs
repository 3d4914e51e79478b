/*
 * Defines two TemplateGuideReport variants that differ only in their data access object.
 * GetDAInstance returns an Excel or content guide report data accessor built on the context's
 * Storage. Each class also has a private Logger that is created on first use under its own full
 * type name.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Utilities.Logging;
using OBVATO.Utilities.Options;
using OBVATO.Utilities;
using OBVATO.Core.Filter;
using OBVATO.Core.DataObjects;
using OBVATO.Core.StorageServices;

namespace OBVATO.Core.DataObjects{
    public class ExcelTemplateGuideReport: TemplateGuideReport
    {
        Logger m_logger;
        public ExcelTemplateGuideReport(Context context)
            : base(context) { }
        /// <summary>
        /// A new data access instance is created on every call, over the same Context.Storage.
        /// </summary>
        internal override DataAccessCollector  GetDAInstance(){  
            return new DataAccess.DAExcelTemplateGuideReport(this.Context.Storage);
        }
        private Logger Log {
            get {
                // The logger is fetched once and then cached in m_logger.
                if (this.m_logger == null) { this.m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.ExcelTemplateGuideReport"); }
                return this.m_logger;
            }
        }
    }
    public class ContentTemplateGuideReport : TemplateGuideReport
    {
        Logger m_logger;
        public ContentTemplateGuideReport(Context context)
            : base(context) { }
        internal override DataAccessCollector GetDAInstance()
        {
            return new DataAccess.DAContentTemplateGuideReport(this.Context.Storage);
        }
        private Logger Log
        {
            get
            {
                if (this.m_logger == null) { this.m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.ContentTemplateGuideReport"); }
                return this.m_logger;
            }
        }
    }
}
