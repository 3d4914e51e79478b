using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.ImportExport.DataObjects;

namespace OBVATO.ImportExport.DataAccess
{
    /// <summary>
    /// Data access of the file and folder nodes to import (import_export.jaltetro_import).
    /// </summary>
    public class DAJaltetroImport : DataAccessBase
    {
        public DAJaltetroImport(DbStorage storage)
            : base(MappingEntity.JaltetroImport, storage)
        {
        }

        /// <summary>
        /// Writes the mapping state of one node by its id, without loading it.
        /// </summary>
        public Status ChangeMappingState(int id, MappingStateEnum state)
        {
            QueryBuilder query = Storage.CreateQueryBuilder();
            query += "UPDATE " + TableName;
            query += " SET " + ColumnName(JaltetroImportAttributes.MappingState) + "=" + query.FormatParam((int)state, false);
            query += " WHERE " + ColumnName(StandardAttributes.Id) + "=" + query.FormatParam(id, false);
            return ExecuteNonQuery(query);
        }
    }
}
