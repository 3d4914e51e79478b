using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to the indexed custom data of the matters (indexed_data.matter_custom_data):
    /// one row per value of a custom field of a matter, that the matter search reads.
    /// </summary>
    internal class DAIndexedMatterCustomData : DAIndexedDataBase
    {
        public DAIndexedMatterCustomData(DbStorage storage)
            : base(IndexedDataEntity.MatterCustomData, storage)
        {
        }

        /// <summary>
        /// Removes the rows of these ids for good (index rows have no deleted flag to keep). The
        /// storage must be open.
        /// </summary>
        public Status DeleteByIds(IEnumerable<int> ids)
        {
            int[] values = ids == null ? new int[0] : ids.Distinct().ToArray();
            if (values.Length == 0)
                return Status.Success;

            using (DbCommand command = Storage.CreateCommand())
            {
                command.CommandType = CommandType.Text;
                command.CommandText = "DELETE FROM " + TableName + " WHERE " + ColumnName(StandardAttributes.Id) + " = ANY(@ids)";
                DbParameter parameter = command.CreateParameter();
                parameter.ParameterName = "ids";
                parameter.Value = values;
                command.Parameters.Add(parameter);
                command.ExecuteNonQuery();
            }
            return Status.Success;
        }
    }
}
