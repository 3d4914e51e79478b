using OBVATO.Core.DataAccess;
using OBVATO.Core.DocGenerator.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DocGenerator.DataAccess
{
    /// <summary>
    /// Data access for the Excel templates; it adds no conversions to the base class.
    /// </summary>
    internal class DAExcelTemplate : DataAccessBase
    {
        private Logger m_logger;

        public DAExcelTemplate(DbStorage storage)
            : base(DocGeneratorEntity.ExcelTemplate, storage)
        {
        }

        private Logger Log { get { return m_logger ?? (m_logger = Logger.GetLogger("OBVATO.Core.DocGenerator.DataAccess.DAExcelTemplate")); } }
    }
}
