/*
 * Builds the SQL of the request report over one joined row source of requests, matters and actors.
 * BuildVirtualTableQuery produces that source, and AppendFromWhere puts it after FROM and adds the
 * criteria; the load, count and attribute queries all go through it. The load and attribute
 * queries then add the order and the paging. SelectColumn turns each report attribute into a
 * "source AS column" item, and AllAttributes fixes which attributes the full load selects and in
 * what order. No state is kept between calls beyond what the constructor sets up.
 */
using System;
using System.Collections.Generic;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;
using OBVATO.Core.ThirdParty.DataObjects;

namespace OBVATO.Core.ThirdParty.DataAccess
{
    /// <summary>
    /// Data access of the request report: each row is one request of the request list
    /// (third_party.indexed_request) with the matter it belongs to, the party that ordered it and
    /// the matter's client, responsible and client responsible.
    /// </summary>
    /// <remarks>
    /// The ordering party is joined on the indexed actor table without alias, so a criterion on
    /// IndexedDataEntity.Actor (the party name of the report search) applies to it; the matter's
    /// actors are joined under the aliases client_actor, responsible_actor and
    /// client_responsible_actor.
    /// </remarks>
    internal class DARequestReport : DataAccessCollector
    {
        /// <summary>
        /// Prefix of the report's own mappings; the constructor passes it both to the base class
        /// and to ConstructMappings, so the two use the same prefix.
        /// </summary>
        public const string c_Prefix = "reqr";

        public DARequestReport(DbStorage storage)
            : base(storage, c_Prefix, typeof(RequestReportAttributes))
        {
            ConstructMappings(c_Prefix, typeof(RequestReportAttributes));
        }

        /// <summary>
        /// Selects every entry of AllAttributes in array order, separated by ", ", and the first
        /// flag keeps the comma off the first item. Unlike BuildAttributeQuery, this method does
        /// not skip a null from SelectColumn, so every entry of AllAttributes needs a case there.
        /// </summary>
        public override QueryBuilder BuildLoadQuery(ICriteria criteria, SortDescriptor sortDescriptor, int offset = 0, int limit = 0)
        {
            QueryBuilder sql = Storage.CreateQueryBuilder();
            sql += "SELECT ";
            bool first = true;
            foreach (Enum attribute in AllAttributes)
            {
                if (!first)
                {
                    sql += ", ";
                }
                first = false;
                sql += SelectColumn(attribute);
            }
            // The clauses are appended in the order SQL requires: FROM and WHERE, then ORDER BY,
            // then offset and limit.
            AppendFromWhere(sql, criteria);
            AppendOrder(sql, sortDescriptor);
            AppendOffsetLimit(sql, offset, limit, false);
            return sql;
        }

        public override QueryBuilder BuildCountQuery(ICriteria criteria)
        {
            QueryBuilder sql = Storage.CreateQueryBuilder();
            // A count needs no order or paging; it runs over the same FROM and WHERE as the load
            // query, so it gives the total that the load query pages through.
            sql += "SELECT COUNT(*) ";
            AppendFromWhere(sql, criteria);
            return sql;
        }

        /// <summary>
        /// Selects only the given attributes, in the order given; an attribute the report does
        /// not know is skipped.
        /// </summary>
        public override QueryBuilder BuildAttributeQuery(IEnumerable<Enum> attributes, ICriteria criteria, SortDescriptor sortDescriptor, int offset = 0, int limit = 0)
        {
            QueryBuilder sql = Storage.CreateQueryBuilder();
            sql += "SELECT ";
            bool first = true;
            foreach (Enum attribute in attributes)
            {
                string column = SelectColumn(attribute);
                // Unknown attributes are skipped before the comma step, so first stays true until
                // a column is written. For example, [unknown, OrderDate] gives "SELECT <order
                // date> AS ..." with no leading comma.
                if (column == null)
                {
                    continue;
                }
                if (!first)
                {
                    sql += ", ";
                }
                first = false;
                sql += column;
            }
            AppendFromWhere(sql, criteria);
            AppendOrder(sql, sortDescriptor);
            AppendOffsetLimit(sql, offset, limit, false);
            return sql;
        }

        /// <summary>
        /// Starts from the request list and left-joins the rest, so a request without matter or
        /// ordering party is still listed, with nulls in those columns.
        /// </summary>
        public override string BuildVirtualTableQuery()
        {
            QueryBuilder sql = Storage.CreateQueryBuilder();
            // The matter is joined before the aliased actor joins because their ON clauses read
            // matter columns. Moving those joins above this one would refer to a table that is not
            // yet joined.
            sql += TableName(IndexedThirdPartyEntity.Request);
            sql += " LEFT JOIN " + TableName(IndexedDataEntity.Matter)
                + " ON " + Column(IndexedDataEntity.Matter, StandardAttributes.Id, true)
                + " = " + Column(IndexedThirdPartyEntity.Request, IndexedRequestAttributes.MatterId, true);
            // Matches an actor's id against the request's order_by_actor_id. The three joins below
            // repeat the same actor table, so each of them needs its own alias to be told apart
            // from this one.
            sql += " LEFT JOIN " + TableName(IndexedDataEntity.Actor)
                + " ON " + Column(IndexedDataEntity.Actor, StandardAttributes.Id, true)
                + " = " + Column(IndexedThirdPartyEntity.Request, IndexedRequestAttributes.OrderByActorId, true);
            // Each aliased join matches an actor id against one matter column: the client, the
            // responsible, or ERCActorId. A request without a matter leaves all three actor joins
            // null.
            sql += " LEFT JOIN " + TableName(IndexedDataEntity.Actor) + " AS client_actor"
                + " ON " + Column(IndexedDataEntity.Matter, IndexedMatterAttributes.ClientActorId, true)
                + " = " + Column("client_actor", IndexedDataEntity.Actor, StandardAttributes.Id);
            sql += " LEFT JOIN " + TableName(IndexedDataEntity.Actor) + " AS responsible_actor"
                + " ON " + Column(IndexedDataEntity.Matter, IndexedMatterAttributes.ResponsibleId, true)
                + " = " + Column("responsible_actor", IndexedDataEntity.Actor, StandardAttributes.Id);
            sql += " LEFT JOIN " + TableName(IndexedDataEntity.Actor) + " AS client_responsible_actor"
                + " ON " + Column(IndexedDataEntity.Matter, IndexedMatterAttributes.ERCActorId, true)
                + " = " + Column("client_responsible_actor", IndexedDataEntity.Actor, StandardAttributes.Id);
            // Embedded after FROM in the other queries, so no trailing semicolon.
            return sql.CommandText.TrimEnd(';');
        }

        /// <summary>
        /// Column list of the full load, in select order. Every entry must have a matching case in
        /// SelectColumn.
        /// </summary>
        private static readonly Enum[] AllAttributes =
        {
            StandardAttributes.Id,
            RequestReportAttributes.OrderByActorId,
            RequestReportAttributes.OrderByActorName,
            RequestReportAttributes.OrderDate,
            RequestReportAttributes.OrderNumber,
            RequestReportAttributes.OrderStatus,
            RequestReportAttributes.OrderType,
            RequestReportAttributes.MatterId,
            RequestReportAttributes.MatterNumber,
            RequestReportAttributes.MatterDescription,
            RequestReportAttributes.MatterClientName,
            RequestReportAttributes.MatterResponsibleName,
            RequestReportAttributes.MatterClientResponsibleName,
            RequestReportAttributes.MatterResponsibleId,
            RequestReportAttributes.MatterClientResponsibleId,
        };

        /// <summary>
        /// The "source AS report column" text of one attribute, or null for an attribute the
        /// report does not have.
        /// </summary>
        private string SelectColumn(Enum attribute)
        {
            string source = null;
            // Id is a StandardAttributes value, not a RequestReportAttributes value, so it is
            // matched with Equals before the pattern test; it reads the request's own id.
            if (attribute.Equals(StandardAttributes.Id))
                source = Column(IndexedThirdPartyEntity.Request, StandardAttributes.Id, true);
            else if (attribute is RequestReportAttributes reportAttribute)
            {
                // Ids and order fields come straight from the request or matter row, while names
                // come from the actor joins. OrderByActorName reads the unaliased join, and the
                // three matter names read their aliases. A RequestReportAttributes value with no
                // case here leaves source null.
                switch (reportAttribute)
                {
                    case RequestReportAttributes.OrderByActorId:
                        source = Column(IndexedThirdPartyEntity.Request, IndexedRequestAttributes.OrderByActorId, true);
                        break;
                    case RequestReportAttributes.OrderByActorName:
                        source = Column(IndexedDataEntity.Actor, IndexedActorAttributes.Name, true);
                        break;
                    case RequestReportAttributes.OrderDate:
                        source = Column(IndexedThirdPartyEntity.Request, IndexedRequestAttributes.OrderDate, true);
                        break;
                    case RequestReportAttributes.OrderNumber:
                        source = Column(IndexedThirdPartyEntity.Request, IndexedRequestAttributes.OrderNumber, true);
                        break;
                    case RequestReportAttributes.OrderStatus:
                        source = Column(IndexedThirdPartyEntity.Request, IndexedRequestAttributes.OrderStatus, true);
                        break;
                    case RequestReportAttributes.OrderType:
                        source = Column(IndexedThirdPartyEntity.Request, IndexedRequestAttributes.OrderType, true);
                        break;
                    case RequestReportAttributes.MatterId:
                        source = Column(IndexedThirdPartyEntity.Request, IndexedRequestAttributes.MatterId, true);
                        break;
                    case RequestReportAttributes.MatterNumber:
                        source = Column(IndexedDataEntity.Matter, IndexedMatterAttributes.Number, true);
                        break;
                    case RequestReportAttributes.MatterDescription:
                        source = Column(IndexedDataEntity.Matter, IndexedMatterAttributes.Description, true);
                        break;
                    case RequestReportAttributes.MatterClientName:
                        source = Column("client_actor", IndexedDataEntity.Actor, IndexedActorAttributes.Name);
                        break;
                    case RequestReportAttributes.MatterResponsibleName:
                        source = Column("responsible_actor", IndexedDataEntity.Actor, IndexedActorAttributes.Name);
                        break;
                    case RequestReportAttributes.MatterClientResponsibleName:
                        source = Column("client_responsible_actor", IndexedDataEntity.Actor, IndexedActorAttributes.Name);
                        break;
                    case RequestReportAttributes.MatterResponsibleId:
                        source = Column(IndexedDataEntity.Matter, IndexedMatterAttributes.ResponsibleId, true);
                        break;
                    case RequestReportAttributes.MatterClientResponsibleId:
                        source = Column(IndexedDataEntity.Matter, IndexedMatterAttributes.ERCActorId, true);
                        break;
                }
            }
            // For example, MatterNumber yields the matter's number column, then " AS ", then the
            // report column of MatterNumber.
            return source == null ? null : source + " AS " + Column(attribute);
        }

        private void AppendFromWhere(QueryBuilder sql, ICriteria criteria)
        {
            sql += " FROM ";
            sql += BuildVirtualTableQuery();
            // A null or empty criteria adds no WHERE, so the query covers every request. Otherwise
            // the criteria are rendered against this data access.
            if (criteria != null && !criteria.IsEmpty)
            {
                sql.AppendWhereOrAnd();
                sql += criteria.ToString(this);
            }
        }

        /// <summary>
        /// Without a sort, the newest order comes first (then the request id, so paging is
        /// stable).
        /// </summary>
        private void AppendOrder(QueryBuilder sql, SortDescriptor sortDescriptor)
        {
            // A descriptor with no entries counts as no sort. The default here is the same order
            // that VirtualizedIndexedRequestCollection sets as its default.
            if (sortDescriptor == null || sortDescriptor.Count == 0)
            {
                sql += "ORDER BY " + Column(IndexedThirdPartyEntity.Request, IndexedRequestAttributes.OrderDate, true) + " DESC, "
                    + Column(IndexedThirdPartyEntity.Request, StandardAttributes.Id, true) + " DESC ";
            }
            else
            {
                // A given sort is used as it is, and no id tiebreaker is added to it here.
                AppendSortExpression(sql, null, sortDescriptor);
            }
        }
    }
}
