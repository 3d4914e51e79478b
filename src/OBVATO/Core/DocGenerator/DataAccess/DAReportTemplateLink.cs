using OBVATO.Core.DataAccess;
using OBVATO.Core.DocGenerator.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DocGenerator.DataAccess
{
    /// <summary>
    /// Data access for the links of users to report templates; it adds no conversions to the base class.
    /// </summary>
    internal class DAReportTemplateLink : DataAccessBase
    {
        private Logger m_logger;

        public DAReportTemplateLink(DbStorage storage)
            : base(DocGeneratorEntity2.ReportTemplateLink, storage)
        {
        }

        private Logger Log { get { return m_logger ?? (m_logger = Logger.GetLogger("OBVATO.Core.DocGenerator.DataAccess.DAReportTemplateLink")); } }
    }
}
