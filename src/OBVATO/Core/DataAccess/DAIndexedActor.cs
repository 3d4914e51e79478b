using System.Data;
using System.Data.Common;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to the indexed actors (indexed_data.actor) that the actor lists and searches
    /// read: one row per actor, with the same id as the actor.
    /// </summary>
    internal class DAIndexedActor : DAIndexedDataBase
    {
        public DAIndexedActor(DbStorage storage)
            : base(IndexedDataEntity.Actor, storage)
        {
        }

        /// <summary>
        /// Drops the search and join indexes before a massive import.
        /// </summary>
        public Status DeleteIndexes()
        {
            return ExecuteIndexes(false, "search_parts", "search_string", "type", "name", "class_def_ids", "class_item_ids", "system_role_ids", "lawyer_id");
        }

        /// <summary>
        /// Builds the search and join indexes again after a massive import.
        /// </summary>
        public Status CreateIndexes()
        {
            return ExecuteIndexes(true, "search_parts", "search_string", "type", "name", "class_def_ids", "class_item_ids", "system_role_ids", "lawyer_id");
        }

        /// <summary>
        /// Whether the indexed row of the actor is marked restricted (false when the actor has no
        /// indexed row or the mark is not set). The storage must be open; a failure throws.
        /// </summary>
        public bool IsRestricted(int actorId)
        {
            using (DbCommand command = Storage.CreateCommand())
            {
                command.CommandType = CommandType.Text;
                command.CommandText = "SELECT " + ColumnName(IndexedActorAttributes.IsRestricted) + " FROM " + TableName
                    + " WHERE " + ColumnName(StandardAttributes.Id) + " = @id";
                DbParameter parameter = command.CreateParameter();
                parameter.ParameterName = "id";
                parameter.DbType = DbType.Int32;
                parameter.Value = actorId;
                command.Parameters.Add(parameter);
                return command.ExecuteScalar().CastTo<bool?>() ?? false;
            }
        }
    }
}
