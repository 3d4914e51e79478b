/*
 * Builds the SQL text for a matter report: a matter row widened with its info bureau, three actor
 * names and its type's classification colour. The load, count, attribute, sync-filter and id
 * queries all select from the same left-joined table string returned by BuildVirtualTableQuery.
 * Each of them adds a WHERE clause only for non-empty criteria, rendered by
 * criteria.ToString(this). Set SearchText before calling BuildLoadQuery, because only that query
 * adds the array column of matched search words.
 */
using System;
using System.Collections.Generic;

using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Core.Filter;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// The prefix and MatterReportAttributes go to the base class, so Column(attribute) with no
    /// entity yields the report's own output column names used after AS.
    /// </summary>
    class DAMatterReport : DataAccessCollector
    {
        public const string c_Prefix = "matr";
        /// <summary>
        /// The Actor table is joined once for each of three matter roles, and again inside the
        /// search subquery, so each join needs its own alias. Columns read through one alias belong
        /// only to that role.
        /// </summary>
        public const string c_IntervenorActorAlias = "intervenor_actor";
        public const string c_ClientActorAlias = "client_actor";
        public const string c_ResponsibleActorAlias = "responsible_actor";
        public const string c_ClientResponsibleActorAlias = "client_responsible_actor";
        public const string c_MatterTypeAlias = "matter_type";

        public DAMatterReport(DbStorage storage)
            : base(storage, c_Prefix, typeof(MatterReportAttributes))
        {
            ConstructMappings(c_Prefix, typeof(MatterReportAttributes));
        }

        /// <summary>
        /// Only AppendSearchWordResults reads this, and only BuildLoadQuery calls it. Null or empty
        /// gives an empty array column. Otherwise each word becomes parameterised LIKE patterns of
        /// the form "%word%".
        /// </summary>
        public string[] SearchText { get; set; }

        /// <summary>
        /// The fixed select list ends each item with ", ". The search-word column is appended last
        /// and has no trailing comma, so it must stay the final select item or the SQL before FROM
        /// breaks.
        /// </summary>
        public override QueryBuilder BuildLoadQuery(ICriteria criteria, SortDescriptor sortDescriptor, int offset = 0, int limit = 0)
        {
            QueryBuilder queryBuilder = Storage.CreateQueryBuilder();

            queryBuilder += "SELECT ";
            // Each line reads a matter column qualified by its table and renames it to the
            // matching report attribute, so the loaded row maps onto MatterReportAttributes.
            queryBuilder += Column(IndexedDataEntity.Matter, StandardAttributes.Id, true) + " AS " + Column(StandardAttributes.Id) + ", ";
            queryBuilder += Column(IndexedDataEntity.Matter, IndexedMatterAttributes.Type, true) + " AS " + Column(MatterReportAttributes.Type) + ", ";
            queryBuilder += Column(IndexedDataEntity.Matter, IndexedMatterAttributes.TypeSystemId, true) + " AS " + Column(MatterReportAttributes.TypeSystemId) + ", ";
            queryBuilder += Column(IndexedDataEntity.Matter, IndexedMatterAttributes.InfoBureauId, true) + " AS " + Column(MatterReportAttributes.InfoBureauId) + ", ";
            queryBuilder += Column(IndexedDataEntity.Matter, IndexedMatterAttributes.Number, true) + " AS " + Column(MatterReportAttributes.Number) + ", ";
            queryBuilder += Column(IndexedDataEntity.Matter, IndexedMatterAttributes.ClientActorId, true) + " AS " + Column(MatterReportAttributes.ClientActorId) + ", ";
            queryBuilder += Column(IndexedDataEntity.Matter, IndexedMatterAttributes.ERCActorId, true) + " AS " + Column(MatterReportAttributes.ERCActorId) + ", ";
            queryBuilder += Column(IndexedDataEntity.Matter, IndexedMatterAttributes.Description, true) + " AS " + Column(MatterReportAttributes.Description) + ", ";
            queryBuilder += Column(IndexedDataEntity.Matter, IndexedMatterAttributes.ResponsibleId, true) + " AS " + Column(MatterReportAttributes.ResponsibleId) + ", ";
            queryBuilder += Column(IndexedDataEntity.Matter, IndexedMatterAttributes.MatterState, true) + " AS " + Column(MatterReportAttributes.MatterState) + ", ";
            queryBuilder += Column(IndexedDataEntity.Matter, IndexedMatterAttributes.ClassificationDefIds, true) + " AS " + Column(MatterReportAttributes.ClassificationDefIds) + ", ";
            queryBuilder += Column(IndexedDataEntity.Matter, IndexedMatterAttributes.ClassificationItemIds, true) + " AS " + Column(MatterReportAttributes.ClassificationItemIds) + ", ";
            queryBuilder += Column(IndexedDataEntity.Matter, IndexedMatterAttributes.Start, true) + " AS " + Column(MatterReportAttributes.Start) + ", ";
            queryBuilder += Column(IndexedDataEntity.Matter, IndexedMatterAttributes.End, true) + " AS " + Column(MatterReportAttributes.End) + ", ";
            queryBuilder += Column(IndexedDataEntity.Matter, IndexedMatterAttributes.IsRestricted, true) + " AS " + Column(MatterReportAttributes.IsRestricted) + ", ";
            queryBuilder += Column(IndexedDataEntity.Matter, IndexedMatterAttributes.PricingMode, true) + " AS " + Column(MatterReportAttributes.PricingMode) + ", ";
            queryBuilder += Column(IndexedDataEntity.Matter, IndexedMatterAttributes.MatterFormId, true) + " AS " + Column(MatterReportAttributes.MatterFormId) + ", ";
            queryBuilder += Column(IndexedDataEntity.Matter, IndexedMatterAttributes.AssigneeIds, true) + " AS " + Column(MatterReportAttributes.AssigneeIds) + ", ";
            queryBuilder += Column(IndexedDataEntity.Matter, IndexedMatterAttributes.JurisMandatId, true) + " AS " + Column(MatterReportAttributes.JurisMandatId) + ", ";
            queryBuilder += Column(IndexedDataEntity.Matter, IndexedMatterAttributes.MatterTypeRestrictionIds, true) + " AS " + Column(MatterReportAttributes.MatterTypeRestrictionIds) + ", ";
            queryBuilder += Column(IndexedDataEntity.Matter, IndexedMatterAttributes.CourtNumber, true) + " AS " + Column(MatterReportAttributes.CourtNumber) + ", ";

            // Box and Filling are read through IndexedDataEntity2 only when that schema at version
            // "1.0" exists in storage. Without it the two report attributes are absent from the
            // result rows.
            if (Storage.IsSchemaCreated(DAIndexedDataSchema2_1_0.c_name, "1.0"))
            {
                queryBuilder += Column(IndexedDataEntity2.Matter, IndexedMatterAttributes.Box, true) + " AS " + Column(MatterReportAttributes.Box) + ", ";
                queryBuilder += Column(IndexedDataEntity2.Matter, IndexedMatterAttributes.Filling, true) + " AS " + Column(MatterReportAttributes.Filling) + ", ";
            }

            // InfoBureau is left-joined, so a matter without a bureau still appears, with a null
            // identifiant.
            queryBuilder += Column(BusinessEntity.InfoBureau, InfoBureauAttributes.Identifiant, true) + " AS " + Column(MatterReportAttributes.InfoBureauIdentifiant) + ", ";

            // These three lines read the same Actor name column and differ only by alias. Swapping
            // an alias would swap the responsible, ERC and client names.
            queryBuilder += Column(c_ResponsibleActorAlias, IndexedDataEntity.Actor, IndexedActorAttributes.Name) + " AS " + Column(MatterReportAttributes.ResponsibleName) + ", ";
            queryBuilder += Column(c_ClientResponsibleActorAlias, IndexedDataEntity.Actor, IndexedActorAttributes.Name) + " AS " + Column(MatterReportAttributes.ERCActorName) + ", ";
            queryBuilder += Column(c_ClientActorAlias, IndexedDataEntity.Actor, IndexedActorAttributes.Name) + " AS " + Column(MatterReportAttributes.ClientName) + ", ";
            queryBuilder += Column(c_MatterTypeAlias, ListEntity.ClassificationItem, ClassificationItemAttributes.Color) + " AS " + Column(MatterReportAttributes.Color) + ", ";
            AppendSearchWordResults(queryBuilder);

            queryBuilder += "FROM ";
            queryBuilder += BuildVirtualTableQuery();

            // The criteria are rendered against this collector, so their attributes resolve to
            // columns of the joined virtual table and not of a single table.
            if (criteria != null && !criteria.IsEmpty)
            {
                queryBuilder += " WHERE ";
                queryBuilder += criteria.ToString(this);
            }

            // sortDescriptor is dereferenced without a null check. With no sort entries, rows fall
            // back to ascending matter number, which keeps paging stable.
            if (sortDescriptor.Count == 0)
                queryBuilder += "ORDER BY " + Column(IndexedDataEntity.Matter, IndexedMatterAttributes.Number, true) + " ASC ";
            else
                AppendSortExpression(queryBuilder, null, sortDescriptor);

            // Offset and limit are appended after ORDER BY, so paging applies to the sorted rows.
            AppendOffsetLimit(queryBuilder, offset, limit, false);

            return queryBuilder;
        }

        /// <summary>
        /// Uses the same FROM and WHERE as BuildLoadQuery. The count therefore equals the number of
        /// rows the load query returns before offset and limit.
        /// </summary>
        public override QueryBuilder BuildCountQuery(ICriteria criteria)
        {
            QueryBuilder queryBuilder = Storage.CreateQueryBuilder();

            queryBuilder += "SELECT COUNT(*) FROM ";
            queryBuilder += BuildVirtualTableQuery();

            if (criteria != null && !criteria.IsEmpty)
            {
                queryBuilder += " WHERE ";
                queryBuilder += criteria.ToString(this);
            }

            return queryBuilder;
        }

        /// <summary>
        /// Only six attributes are supported here: id, description, number, info bureau id, client
        /// name and colour. Any other attribute in the input is skipped without error.
        /// </summary>
        public override QueryBuilder BuildAttributeQuery(IEnumerable<Enum> attributes, ICriteria criteria, SortDescriptor sortDescriptor, int offset = 0, int limit = 0)
        {
            QueryBuilder queryBuilder = Storage.CreateQueryBuilder();

            queryBuilder += "SELECT ";

            // Set to false only after a supported attribute is written, so skipped attributes
            // leave no stray commas. For example, [Color, Foo, Id] gives "colour AS …, id AS …".
            bool firstAttribute = true;

            foreach (Enum curAttr in attributes)
            {
                if (!(curAttr.Equals(StandardAttributes.Id) || curAttr.Equals(MatterReportAttributes.Description) ||
                      curAttr.Equals(MatterReportAttributes.Number) || curAttr.Equals(MatterReportAttributes.InfoBureauId) ||
                      curAttr.Equals(MatterReportAttributes.ClientName) || curAttr.Equals(MatterReportAttributes.Color)))
                    continue;

                if (!firstAttribute)
                    queryBuilder += ", ";
                else
                    firstAttribute = false;

                // Client name and colour come through the client_actor and matter_type joins. The
                // aliases used here must match those in BuildVirtualTableQuery.
                if (curAttr.Equals(StandardAttributes.Id))
                    queryBuilder += Column(IndexedDataEntity.Matter, StandardAttributes.Id, true) + " AS " + Column(StandardAttributes.Id);
                else if (curAttr.Equals(MatterReportAttributes.Description))
                    queryBuilder += Column(IndexedDataEntity.Matter, IndexedMatterAttributes.Description, true) + " AS " + Column(MatterReportAttributes.Description);
                else if (curAttr.Equals(MatterReportAttributes.Number))
                    queryBuilder += Column(IndexedDataEntity.Matter, IndexedMatterAttributes.Number, true) + " AS " + Column(MatterReportAttributes.Number);
                else if (curAttr.Equals(MatterReportAttributes.InfoBureauId))
                    queryBuilder += Column(IndexedDataEntity.Matter, IndexedMatterAttributes.InfoBureauId, true) + " AS " + Column(MatterReportAttributes.InfoBureauId);
                else if (curAttr.Equals(MatterReportAttributes.ClientName))
                    queryBuilder += Column(c_ClientActorAlias, IndexedDataEntity.Actor, IndexedActorAttributes.Name) + " AS " + Column(MatterReportAttributes.ClientName);
                else if (curAttr.Equals(MatterReportAttributes.Color))
                    queryBuilder += Column(c_MatterTypeAlias, ListEntity.ClassificationItem, ClassificationItemAttributes.Color) + " AS " + Column(MatterReportAttributes.Color);
            }

            queryBuilder += "FROM ";
            queryBuilder += BuildVirtualTableQuery();

            if (criteria != null && !criteria.IsEmpty)
            {
                queryBuilder += " WHERE ";
                queryBuilder += criteria.ToString(this);
            }

            if (sortDescriptor.Count == 0)
                queryBuilder += "ORDER BY " + Column(IndexedDataEntity.Matter, IndexedMatterAttributes.Number, true) + " ASC ";
            else
                AppendSortExpression(queryBuilder, null, sortDescriptor);

            AppendOffsetLimit(queryBuilder, offset, limit, false);

            return queryBuilder;
        }

        /// <summary>
        /// Returns a plain string so callers can splice it after "FROM ". Every join is a LEFT
        /// JOIN, so each matter row is kept even when its bureau, actors or type item are missing.
        /// </summary>
        public override string BuildVirtualTableQuery()
        {
            QueryBuilder queryBuilder = Storage.CreateQueryBuilder();

            queryBuilder += TableName(IndexedDataEntity.Matter);

            // The bureau is matched on its id against the matter's InfoBureauId.
            queryBuilder += "LEFT JOIN " + TableName(BusinessEntity.InfoBureau) + " ON " + Column(BusinessEntity.InfoBureau, StandardAttributes.Id, true) + " = " + Column(IndexedDataEntity.Matter, IndexedMatterAttributes.InfoBureauId, true);

            queryBuilder += "LEFT JOIN " + TableName(IndexedDataEntity.Actor) + " AS " + c_ClientActorAlias + 
                            " ON " + Column(IndexedDataEntity.Matter, IndexedMatterAttributes.ClientActorId, true) +
                            " = " + Column(c_ClientActorAlias, IndexedDataEntity.Actor, StandardAttributes.Id);

            queryBuilder += "LEFT JOIN " + TableName(IndexedDataEntity.Actor) + " AS " + c_ResponsibleActorAlias +
                            " ON " + Column(IndexedDataEntity.Matter, IndexedMatterAttributes.ResponsibleId, true) +
                            " = " + Column(c_ResponsibleActorAlias, IndexedDataEntity.Actor, StandardAttributes.Id);

            queryBuilder += "LEFT JOIN " + TableName(IndexedDataEntity.Actor) + " AS " + c_ClientResponsibleActorAlias +
                            " ON " + Column(IndexedDataEntity.Matter, IndexedMatterAttributes.ERCActorId, true) +
                            " = " + Column(c_ClientResponsibleActorAlias, IndexedDataEntity.Actor, StandardAttributes.Id);

            // The matter's Type column holds a classification item id. Joining it as matter_type
            // supplies the Color column used by the load and attribute queries.
            queryBuilder += "LEFT JOIN " + TableName(ListEntity.ClassificationItem) + " AS " + c_MatterTypeAlias +
                            " ON " + Column(IndexedDataEntity.Matter, IndexedMatterAttributes.Type, true) +
                            " = " + Column(c_MatterTypeAlias, ListEntity.ClassificationItem, StandardAttributes.Id);

            // Trailing semicolons are trimmed so WHERE, ORDER BY and paging can follow the table
            // text inside another statement.
            return queryBuilder.CommandText.TrimEnd(';');
        }

        /// <summary>
        /// Selects one column for each usable filter, so that filter values can be collected from
        /// matter rows matching the criteria. Filters are skipped when they are date-range or
        /// multi-date-range filters, have no attribute, or are editable multi filters.
        /// </summary>
        public override QueryBuilder BuildQueryForSyncFilters(ICriteria criteria, FilterCollection filters)
        {
            // One set is passed to every AddFilterColumn call in this query, so it accumulates the
            // columns added across all filters.
            HashSet<Enum> columns = new HashSet<Enum>();

            QueryBuilder queryBuilder = Storage.CreateQueryBuilder();

            queryBuilder += "SELECT ";

            foreach (IFilter curFilter in filters)
            {
                if (curFilter is DateRangeFilter)
                    continue;

                if (curFilter is MultiDateRangeFilter)
                    continue;
                
                if (curFilter.Attribute == null)
                    continue;

                if (curFilter is MultiFilter && ((MultiFilter)curFilter).IsEditable)
                    continue;

                AddFilterColumn(queryBuilder, curFilter, curFilter.Entity, curFilter.Attribute, columns, curFilter.AsAlias, curFilter.TableAlias);

                // A multi filter that allows an empty item also gets a column for
                // AttributeOnEmpty. That column uses AsAliasOnEmpty when it is set, otherwise the
                // filter's own alias, and is added with the final flag true.
                if (curFilter is MultiFilter multiFilter && multiFilter.AllowEmptyItem && multiFilter.AttributeOnEmpty != null)
                    AddFilterColumn(queryBuilder, curFilter, curFilter.Entity, multiFilter.AttributeOnEmpty, columns, multiFilter.AsAliasOnEmpty ?? curFilter.AsAlias, curFilter.TableAlias, true);
            }

            queryBuilder += "FROM " + BuildVirtualTableQuery();

            if (criteria != null && !criteria.IsEmpty)
            {
                queryBuilder += " WHERE ";
                queryBuilder += criteria.ToString(this);
            }

            return queryBuilder;
        }

        /// <summary>
        /// Selects one id column of the given entity, optionally through a join alias such as
        /// client_actor, from the joined table. It is DISTINCT by default and ordered by that same
        /// column.
        /// </summary>
        public override QueryBuilder BuildGetIdsQuery(Enum entity, Enum idAttributes, string alias = null, ICriteria criteria = null, bool selectDistinct = true)
        {
            QueryBuilder queryBuilder = Storage.CreateQueryBuilder();

            queryBuilder += (selectDistinct ? "SELECT DISTINCT " : "SELECT ") + Column(alias, entity, idAttributes);
            queryBuilder += "FROM " + BuildVirtualTableQuery();

            if (criteria != null && !criteria.IsEmpty)
            {
                queryBuilder += " WHERE ";
                queryBuilder += criteria.ToString(this);
            }

            queryBuilder += " ORDER BY " + Column(alias, entity, idAttributes);

            return queryBuilder;
        }

        /// <summary>
        /// Emits one column: a correlated ARRAY subquery evaluated per matter row. The first branch
        /// collects names of the matter's non-deleted intervenor actors that match any search word,
        /// lowercased and unaccented. The UNION adds every element of the matter's SearchParts, but
        /// only when the matter's SearchString contains all the words. UNION also removes
        /// duplicates between the two branches.
        /// </summary>
        private void AppendSearchWordResults(QueryBuilder queryBuilder)
        {
            if (SearchText != null && SearchText.Length > 0) {
                queryBuilder += "ARRAY(SELECT DISTINCT " + Column(c_IntervenorActorAlias, IndexedDataEntity.Actor, IndexedActorAttributes.Name);
                queryBuilder += "FROM " + TableName(MatterEntity.Intervenor);
                queryBuilder += "LEFT JOIN " + TableName(IndexedDataEntity.Actor) + " AS " + c_IntervenorActorAlias;
                queryBuilder += "ON " + Column(c_IntervenorActorAlias, IndexedDataEntity.Actor, StandardAttributes.Id);
                queryBuilder += "= " + Column(MatterEntity.Intervenor, IntervenorAttributes.ActorId, true);
                queryBuilder += "WHERE " + Column(MatterEntity.Intervenor, IntervenorAttributes.MatterId, true);
                queryBuilder += "= " + Column(IndexedDataEntity.Matter, StandardAttributes.Id, true);
                // Deleted is compared with a false parameter, so deleted intervenor rows
                // contribute no names.
                queryBuilder += "AND " + Column(MatterEntity.Intervenor, TrackingAttributes.Deleted, true) + "=" + queryBuilder.FormatParam(false);
                queryBuilder += "AND (";
                // The flag places OR between word conditions. For ["dup", "ma"] this gives name
                // LIKE '%dup%' OR name LIKE '%ma%'. A single word produces one condition and no
                // OR.
                bool first = true;
                foreach (string searchText in SearchText) {
                    if (!first) {
                        queryBuilder += "OR";
                    }
                    else {
                        first = false;
                    }
                    queryBuilder += "lower(unaccent(" + Column(c_IntervenorActorAlias, IndexedDataEntity.Actor, IndexedActorAttributes.Name) + "))";
                    // lower(unaccent(...)) is applied on both sides, so matching ignores case and
                    // accents. Each word is sent as a parameter, not inlined.
                    queryBuilder += "LIKE lower(unaccent(" + queryBuilder.FormatParam("%" + searchText + "%") + "))";
                }
                queryBuilder += ")";

                // UNNEST turns the matter's SearchParts array into rows. Its WHERE tests the outer
                // matter's SearchString, so either all parts are returned or none.
                queryBuilder += "UNION SELECT UNNEST(" + Column(IndexedDataEntity.Matter, StandardIndexedAttributes.SearchParts, true) + ") WHERE";
                first = true;
                // Here the words are joined with AND. For ["dup", "ma"], SearchString must contain
                // both, while one matching word was enough in the intervenor branch.
                foreach (string searchText in SearchText) {
                    if (!first) {
                        queryBuilder += "AND";
                    }
                    else {
                        first = false;
                    }
                    queryBuilder += "lower(unaccent(" + Column(IndexedDataEntity.Matter, StandardIndexedAttributes.SearchString, true) + ")) LIKE lower(unaccent(" + queryBuilder.FormatParam("%" + searchText + "%") + "))";
                }
                // Closes the ARRAY( opened at the start of this branch.
                queryBuilder += ")";
            }
            else {
                // With no words, an empty PostgreSQL text array keeps the column present and typed
                // as text[] in every load query.
                queryBuilder += "ARRAY[]::text[]";
            }
            // The alias is applied after either branch, so SearchWordResults is always named the
            // same way.
            queryBuilder += " AS " + Column(MatterReportAttributes.SearchWordResults);
        }
    }
}
