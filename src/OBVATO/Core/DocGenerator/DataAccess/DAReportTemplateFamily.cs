using OBVATO.Core.DataAccess;
using OBVATO.Core.DocGenerator.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DocGenerator.DataAccess
{
    /// <summary>
    /// Data access for the report template families; it adds no conversions to the base class.
    /// </summary>
    internal class DAReportTemplateFamily : DataAccessBase
    {
        private Logger m_logger;

        public DAReportTemplateFamily(DbStorage storage)
            : base(DocGeneratorEntity2.ReportTemplateFamily, storage)
        {
        }

        private Logger Log { get { return m_logger ?? (m_logger = Logger.GetLogger("OBVATO.Core.DocGenerator.DataAccess.DAReportTemplateFamily")); } }
    }
}
