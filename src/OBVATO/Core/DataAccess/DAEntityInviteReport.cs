/*
 * Builds SQL for a report over entity invites that are not flagged deleted, joined with the
 * invited actor's name and that actor's relations on the invite's matter. BuildVirtualTableQuery
 * supplies the FROM clause, which already ends in a WHERE on the deleted flag. For that reason
 * every query here, and AppendWhereCriteria, adds caller criteria with AND rather than WHERE. The
 * load and attribute queries sort by actor name by default and apply offset and limit. ToAttribute
 * turns a stored invitation status number into its enum.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;
using System;
using System.Collections.Generic;

namespace OBVATO.Core.DataAccess
{
    internal class DAEntityInviteReport : DataAccessCollector
    {
        public DAEntityInviteReport(DbStorage storage)
            : base(storage, "eir", typeof(EntityInviteReportAttributes))
        {
            ConstructMappings("eir", typeof(EntityInviteReportAttributes));
        }

        /// <summary>
        /// Casts an int read for the invitation status to EntityInviteStatus by its numeric value.
        /// Any other attribute, or a status value that is not an int such as DBNull, goes to the
        /// base conversion.
        /// </summary>
        public override object ToAttribute(Enum attribute, object value)
        {
            if(attribute.Equals(EntityInviteReportAttributes.InvitationStatus) &&  value is int)
            {
                return value != null && !value.Equals(DBNull.Value) ? (EntityInviteStatus)(int)value : default(EntityInviteStatus);
            }

            return base.ToAttribute(attribute, value);
        }

        /// <summary>
        /// Uses AND rather than WHERE because the shared FROM clause already ends in the
        /// deleted-flag WHERE. Null or empty criteria add nothing.
        /// </summary>
        protected override void AppendWhereCriteria(QueryBuilder queryBuilder, ICriteria criteria)
        {
            if (criteria != null && !criteria.IsEmpty)
            {
                queryBuilder += " AND ";
                queryBuilder += criteria.ToString(this);
            }
        }

        /// <summary>
        /// Returns the invite's own columns, the actor name, and the four relation columns from the
        /// matter-actor row that matches both the invite's actor and its matter.
        /// </summary>
        public override QueryBuilder BuildLoadQuery(
            ICriteria criteria, SortDescriptor sortDescriptor, int offset = 0, int limit = 0)
        {
            var query = Storage.CreateQueryBuilder();

            query += "SELECT ";
            query += Column(MatterEntity.EntityInvite, StandardAttributes.Id, true) +
                    $" AS {Column(StandardAttributes.Id)}, " +

                    Column(MatterEntity.EntityInvite, EntityInviteAttributes.MatterId, true) +
                    $" AS {Column(EntityInviteReportAttributes.MatterId)}, " +

                    Column(MatterEntity.EntityInvite, EntityInviteAttributes.ActorId, true) +
                    $" AS {Column(EntityInviteReportAttributes.ActorId)}, " +

                    Column(MatterEntity.EntityInvite, EntityInviteAttributes.EntityTemplateId, true) +
                    $" AS {Column(EntityInviteReportAttributes.EntityTemplateId)}, " +

                    Column(MatterEntity.EntityInvite, EntityInviteAttributes.EntityKey, true) +
                    $" AS {Column(EntityInviteReportAttributes.EntityKey)}, " +

                    Column(MatterEntity.EntityInvite, EntityInviteAttributes.Email, true) +
                    $" AS {Column(EntityInviteReportAttributes.Email)}, " +

                    Column(MatterEntity.EntityInvite, EntityInviteAttributes.InvitationStatus, true) +
                    $" AS {Column(EntityInviteReportAttributes.InvitationStatus)}, " +

                    Column(MatterEntity.EntityInvite, LifetimeAttributes.Start, true) +
                    $" AS {Column(EntityInviteReportAttributes.Start)}, " +

                    Column(MatterEntity.EntityInvite, LifetimeAttributes.End, true) +
                    $" AS {Column(EntityInviteReportAttributes.End)}, " +

                    Column(IndexedDataEntity.Actor, IndexedActorAttributes.Name, true) +
                    $" AS {Column(EntityInviteReportAttributes.ActorName)}, " +

                    Column(IndexedDataEntity.MatterActor, IndexedMatterActorAttributes.RelationClassDefIds, true) +
                    $" AS {Column(EntityInviteReportAttributes.RelationsClassDefIds)}, " +

                    Column(IndexedDataEntity.MatterActor, IndexedMatterActorAttributes.RelationClassItemIds, true) +
                    $" AS {Column(EntityInviteReportAttributes.RelationsClassItemIds)}, " +

                    Column(IndexedDataEntity.MatterActor, IndexedMatterActorAttributes.RelationIds, true) +
                    $" AS {Column(EntityInviteReportAttributes.RelationsIds)}, " +

                    Column(IndexedDataEntity.MatterActor, IndexedMatterActorAttributes.RelationTypes, true) +
                    $" AS {Column(EntityInviteReportAttributes.RelationsType)}";

            query += "FROM ";
            query += BuildVirtualTableQuery();

            if (criteria != null && !criteria.IsEmpty)
            {
                // Appended with AND because the FROM clause ends with the deleted-flag WHERE.
                query += " AND ";
                query += criteria.ToString(this);
            }

            if (sortDescriptor.Count == 0)
            {
                // The default sort reads the joined actor table's name column directly rather than
                // the ActorName alias.
                query += "ORDER BY " + Column(IndexedDataEntity.Actor, IndexedActorAttributes.Name, true) + " ASC ";
            }
            else
            {
                AppendSortExpression(query, null, sortDescriptor);
            }

            AppendOffsetLimit(query, offset, limit);

            return query;
        }

        /// <summary>
        /// Same FROM and criteria as the load query, without sort or paging, so the count matches
        /// the loaded rows before offset and limit.
        /// </summary>
        public override QueryBuilder BuildCountQuery(ICriteria criteria)
        {
            var query = Storage.CreateQueryBuilder();

            query += "SELECT COUNT(*) FROM ";
            query += BuildVirtualTableQuery();

            if (criteria != null && !criteria.IsEmpty)
            {
                query += " AND ";
                query += criteria.ToString(this);
            }

            return query;
        }

        /// <summary>
        /// Only the id attribute produces a column. Other attributes are skipped, separator
        /// included.
        /// </summary>
        public override QueryBuilder BuildAttributeQuery(
            IEnumerable<Enum> attributes,
            ICriteria criteria,
            SortDescriptor sortDescriptor,
            int offset = 0,
            int limit = 0)
        {
            var query = Storage.CreateQueryBuilder();

            query += "SELECT ";

            bool first = true;
            foreach (var attribute in attributes)
            {
                // Skipped attributes leave first unchanged, so no stray comma appears. Passing Id
                // twice yields the column twice with a comma between. A list without Id leaves the
                // SELECT list empty.
                if (!attribute.Equals(StandardAttributes.Id))
                {
                    continue;
                }

                if (!first)
                {
                    query += ", ";
                }
                else
                {
                    first = false;
                }

                if (attribute.Equals(StandardAttributes.Id))
                {
                    query += Column(MatterEntity.EntityInvite, StandardAttributes.Id, true) +
                        $" AS {Column(StandardAttributes.Id)}";
                }
            }

            query += "FROM ";
            query += BuildVirtualTableQuery();

            if (criteria != null && !criteria.IsEmpty)
            {
                query += " AND ";
                query += criteria.ToString(this);
            }

            if (sortDescriptor.Count == 0)
            {
                query += "ORDER BY " + Column(IndexedDataEntity.Actor, IndexedActorAttributes.Name, true) + " ASC ";
            }
            else
            {
                AppendSortExpression(query, null, sortDescriptor);
            }

            AppendOffsetLimit(query, offset, limit);

            return query;
        }

        /// <summary>
        /// LEFT JOINs keep invites that have no actor or matter-actor row, with nulls in those
        /// columns. The matter-actor join matches both actor and matter, so only relations on the
        /// invite's own matter are read. The closing WHERE drops deleted invites. Any trailing ';'
        /// in the builder's text is trimmed so the clause can be embedded after FROM.
        /// </summary>
        public override string BuildVirtualTableQuery()
        {
            return (Storage.CreateQueryBuilder() +
                TableName(MatterEntity.EntityInvite) +

                "LEFT JOIN " + TableName(IndexedDataEntity.Actor) +
                $" ON " + Column(IndexedDataEntity.Actor, StandardAttributes.Id, true) +
                $" = " + Column(MatterEntity.EntityInvite, EntityInviteAttributes.ActorId, true) +

                "LEFT JOIN " + TableName(IndexedDataEntity.MatterActor) +
                $" ON " + Column(IndexedDataEntity.MatterActor, IndexedMatterActorAttributes.ActorId, true) +
                $" = " + Column(MatterEntity.EntityInvite, EntityInviteAttributes.ActorId, true) +
                $" AND " + Column(IndexedDataEntity.MatterActor, IndexedMatterActorAttributes.MatterId, true) +
                $" = " + Column(MatterEntity.EntityInvite, EntityInviteAttributes.MatterId, true) +

                "WHERE " + Column(MatterEntity.EntityInvite, TrackingAttributes.Deleted, true) + " = FALSE "
                ).CommandText.TrimEnd(';');
        }
    }
}
