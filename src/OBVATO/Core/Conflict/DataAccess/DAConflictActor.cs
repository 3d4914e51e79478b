using System.Linq;
using OBVATO.Core.Conflict.DataObjects;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.Conflict.DataAccess
{
    /// <summary>
    /// Data access for the actors of the conflict database.
    /// </summary>
    internal class DAConflictActor : DataAccessBase
    {
        public DAConflictActor(DbStorage storage)
            : base(ConflictEntities.Actor, storage)
        {
        }

        /// <summary>
        /// The merge of actors into one: every reference to the merged actors (in matters, as a
        /// client, lawyer or respondent, as the actor a matter actor comes through, in the
        /// same-person links) is pointed at the kept actor, then the merged actors are removed.
        /// </summary>
        public QueryBuilder BuildMergeActorQuery(int toActorId, int[] fromActorIds)
        {
            QueryBuilder query = Storage.CreateQueryBuilder();
            if (fromActorIds == null || fromActorIds.Length == 0)
                return query;

            string to = query.FormatParam(toActorId);
            string from = "(" + string.Join(",", fromActorIds.Select(x => query.FormatParam(x))) + ")";

            Repoint(query, ConflictEntities.MatterActor, ConflictMatterActorAttributes.ActorId, to, from);
            Repoint(query, ConflictEntities.MatterActor, ConflictMatterActorAttributes.FromActorId, to, from);
            Repoint(query, ConflictEntities.Client, ConflictClientAttributes.ActorId, to, from);
            Repoint(query, ConflictEntities.Client, ConflictClientAttributes.ErcId, to, from);
            Repoint(query, ConflictEntities.Client, ConflictClientAttributes.RespondantId, to, from);
            Repoint(query, ConflictEntities.Matter, ConflictMatterAttributes.ErdId, to, from);
            Repoint(query, ConflictEntities.Matter, ConflictMatterAttributes.ClientActorId, to, from);
            Repoint(query, ConflictEntities.MappedActor, ConflictMappedActorAttributes.ActorId, to, from);
            Repoint(query, ConflictEntities.MappedActor, ConflictMappedActorAttributes.OtherActorId, to, from);
            query += "DELETE FROM " + TableName + " WHERE " + ColumnName(StandardAttributes.Id) + " IN " + from + ";";
            return query;
        }

        private void Repoint(QueryBuilder query, System.Enum entity, System.Enum attribute, string to, string from)
        {
            string column = UnqualifiedColumnName(entity, attribute);
            query += "UPDATE " + Storage.TableName(entity) + " SET " + column + " = " + to + " WHERE " + column + " IN " + from + ";";
        }
    }
}
