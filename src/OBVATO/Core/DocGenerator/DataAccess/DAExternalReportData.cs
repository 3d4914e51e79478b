using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DocGenerator.DataAccess
{
    /// <summary>
    /// Data access for the data that external sources store for report templates.
    /// </summary>
    internal class DAExternalReportData : DataAccessBase
    {
        private Logger m_logger;

        public DAExternalReportData(DbStorage storage)
            : base(DocGeneratorEntity.ExternalReportData, storage)
        {
        }

        /// <summary>
        /// Removes every data row stored for the report template.
        /// </summary>
        public Status DeleteByReportTemplateId(int reportTemplateId)
        {
            QueryBuilder query = Storage.CreateQueryBuilder();
            query += "DELETE FROM " + TableName;
            query += "WHERE " + ColumnName(ExternalReportDataAttributes.ReportTemplateId) + "=" + query.FormatParam(reportTemplateId);
            return ExecuteNonQuery(query);
        }

        private Logger Log { get { return m_logger ?? (m_logger = Logger.GetLogger("OBVATO.Core.DocGenerator.DataAccess.DAExternalReportData")); } }
    }
}
