using System.Data;
using System.Data.Common;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to a document folder: one row of its table per object.
    /// </summary>
    internal class DAJaltetroFolder : DataAccessBase
    {
        public DAJaltetroFolder(DbStorage storage)
            : base(JaltetroEntity.JaltetroFolder, storage)
        {
        }

        /// <summary>
        /// The path of the folder, the names of its ancestors and its own joined by "\\" from
        /// the root down, deleted folders included (a deleted document's folder is rebuilt from
        /// it); null when no folder has that id. The storage must be open.
        /// </summary>
        public string GetFolderPath(int folderId)
        {
            string id = ColumnName(StandardAttributes.Id);
            string parent = ColumnName(HierarchicalAttributes.ParentId);
            using (DbCommand command = Storage.CreateCommand())
            {
                command.CommandType = CommandType.Text;
                command.CommandText = "WITH RECURSIVE up(id, parent, name, depth) AS ("
                    + " SELECT " + id + ", " + parent + ", " + ColumnName(JaltetroFolderAttributes.Name) + ", 0 FROM " + TableName + " WHERE " + id + " = @id"
                    + " UNION ALL SELECT f." + id + ", f." + parent + ", f." + ColumnName(JaltetroFolderAttributes.Name) + ", up.depth + 1"
                    + " FROM " + TableName + " f JOIN up ON f." + id + " = up.parent WHERE up.depth < 100)"
                    + " SELECT string_agg(name, '\\' ORDER BY depth DESC) FROM up HAVING COUNT(*) > 0";
                DbParameter parameter = command.CreateParameter();
                parameter.ParameterName = "id";
                parameter.DbType = DbType.Int32;
                parameter.Value = folderId;
                command.Parameters.Add(parameter);
                object value = command.ExecuteScalar();
                return value as string;
            }
        }
    }
}
