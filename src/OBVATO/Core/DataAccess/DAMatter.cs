using System;
using System.Data;
using System.Data.Common;
using OBVATO.Utilities.Extensions;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to a matter (business.matter): one row of its table per object.
    /// </summary>
    internal class DAMatter : DataAccessBase
    {
        public DAMatter(DbStorage storage)
            : base(MatterEntity.Matter, storage)
        {
        }

        /// <summary>
        /// The latest modification time of the matters (deleted ones included, so that a
        /// synchronization also sees a deletion); null when there is no matter.
        /// </summary>
        public DateTime? GetLastModifiedDateForMatterSynchro()
        {
            return GetLatestModificationDate();
        }

        /// <summary>
        /// Whether the matter is marked restricted (false when it has no mark or does not exist).
        /// The storage must be open; a failure throws.
        /// </summary>
        public bool IsRestricted(int matterId)
        {
            using (DbCommand command = Storage.CreateCommand())
            {
                command.CommandType = CommandType.Text;
                command.CommandText = "SELECT " + ColumnName(MatterAttributes.IsRestricted) + " FROM " + TableName
                    + " WHERE " + ColumnName(StandardAttributes.Id) + " = @id";
                DbParameter parameter = command.CreateParameter();
                parameter.ParameterName = "id";
                parameter.DbType = DbType.Int32;
                parameter.Value = matterId;
                command.Parameters.Add(parameter);
                return command.ExecuteScalar().CastTo<bool?>() ?? false;
            }
        }
    }
}
