/*
 * Deletes a conflict firm and everything stored under it by chaining DELETE statements in one
 * query builder and running them with a single ExecuteNonQuery call. Table names come from the
 * storage and column names from the data access mappings. The firm id is bound once as a parameter
 * that every statement shares.
 */
using OBVATO.Core.Conflict.DataObjects;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.Conflict.DataAccess
{
    /// <summary>
    /// Data access for the firms (entities) of the conflict database.
    /// </summary>
    internal class DAConflictEntity : DataAccessBase
    {
        public DAConflictEntity(DbStorage storage)
            : base(ConflictEntities.Entity, storage)
        {
        }

        /// <summary>
        /// Removes the firm with everything it sent: the actors of its matters and the
        /// same-person links of its actors, then its matters, clients, actors, roles and matter
        /// types, then the firm; in one statement, so all or nothing is removed.
        /// </summary>
        public Status DeleteEntityAndDependencies(int entityId)
        {
            string matter = Storage.TableName(ConflictEntities.Matter);
            string actor = Storage.TableName(ConflictEntities.Actor);
            QueryBuilder query = Storage.CreateQueryBuilder();
            // The id is formatted once, and the same parameter text is pasted into each statement;
            // for entityId 7, every WHERE below compares against that one parameter holding 7.
            string id = query.FormatParam(entityId);

            // Matter actors must be deleted before matters, because this subquery finds them
            // through the firm's matter ids. If the matters were deleted first, the subquery would
            // select nothing and the rows would be left behind.
            query += "DELETE FROM " + Storage.TableName(ConflictEntities.MatterActor)
                + " WHERE " + UnqualifiedColumnName(ConflictEntities.MatterActor, ConflictMatterActorAttributes.MatterId)
                + " IN (SELECT " + UnqualifiedColumnName(ConflictEntities.Matter, StandardAttributes.Id) + " FROM " + matter
                + " WHERE " + UnqualifiedColumnName(ConflictEntities.Matter, ConflictMatterAttributes.EntityId) + " = " + id + ");";
            // A link is removed when either side is one of the firm's actors, so a link from
            // another firm's actor to this firm's actor is dropped too. Like the statement above,
            // this must run before the actors are deleted.
            query += "DELETE FROM " + Storage.TableName(ConflictEntities.MappedActor)
                + " WHERE " + UnqualifiedColumnName(ConflictEntities.MappedActor, ConflictMappedActorAttributes.ActorId)
                + " IN (SELECT " + UnqualifiedColumnName(ConflictEntities.Actor, StandardAttributes.Id) + " FROM " + actor
                + " WHERE " + UnqualifiedColumnName(ConflictEntities.Actor, ConflictActorAttributes.EntityId) + " = " + id + ")"
                + " OR " + UnqualifiedColumnName(ConflictEntities.MappedActor, ConflictMappedActorAttributes.OtherActorId)
                + " IN (SELECT " + UnqualifiedColumnName(ConflictEntities.Actor, StandardAttributes.Id) + " FROM " + actor
                + " WHERE " + UnqualifiedColumnName(ConflictEntities.Actor, ConflictActorAttributes.EntityId) + " = " + id + ");";
            query += "DELETE FROM " + matter + " WHERE " + UnqualifiedColumnName(ConflictEntities.Matter, ConflictMatterAttributes.EntityId) + " = " + id + ";";
            query += "DELETE FROM " + Storage.TableName(ConflictEntities.Client) + " WHERE " + UnqualifiedColumnName(ConflictEntities.Client, ConflictClientAttributes.EntityId) + " = " + id + ";";
            query += "DELETE FROM " + actor + " WHERE " + UnqualifiedColumnName(ConflictEntities.Actor, ConflictActorAttributes.EntityId) + " = " + id + ";";
            query += "DELETE FROM " + Storage.TableName(ConflictEntities.Relation) + " WHERE " + UnqualifiedColumnName(ConflictEntities.Relation, ConflictRelationAttributes.EntityId) + " = " + id + ";";
            query += "DELETE FROM " + Storage.TableName(ConflictEntities.MatterType) + " WHERE " + UnqualifiedColumnName(ConflictEntities.MatterType, ConflictMatterTypeAttributes.EntityId) + " = " + id + ";";
            // The firm row itself is deleted last, after every row that carries its id.
            query += "DELETE FROM " + TableName + " WHERE " + ColumnName(StandardAttributes.Id) + " = " + id + ";";
            return ExecuteNonQuery(query);
        }
    }
}
