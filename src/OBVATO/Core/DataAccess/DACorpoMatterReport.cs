/*
 * Builds the SQL for a report over corporate matters. BuildVirtualTableQuery produces the shared
 * FROM source: matters joined to their info bureau, four actor roles, corporation info and three
 * localized system strings, limited to one matter type. The load, attribute, count, sync-filter
 * and id queries each wrap that source in their own SELECT and append caller criteria. The load
 * query also adds computed columns: a day-of-year for the financial year end, and per-matter
 * search hits driven by SearchText. Language and SearchText are instance state read each time a
 * query is built, so they must be set before the build call.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Corpo report queries on matters of the client.
    /// </summary>
    internal class DACorpoMatterReport : DataAccessCollector
    {
        /// <summary>
        /// Passed both to the base constructor and to ConstructMappings, so column and table names
        /// resolve against this prefix and CorpoMatterReportAttributes.
        /// </summary>
        public const string c_Prefix = "matr";
        /// <summary>
        /// Used only inside the correlated search subquery, so it never clashes with the actor
        /// aliases of the main join.
        /// </summary>
        public const string c_IntervenorActorAlias = "intervenor_actor";
        public const string c_ClientActorAlias = "client_actor";
        public const string c_ResponsibleActorAlias = "responsible_actor";
        public const string c_ClientResponsibleActorAlias = "client_responsible_actor";
        public const string c_CorpoActorAlias = "corpo_actor";
        /// <summary>
        /// The system-string table is joined three times, so each join needs its own alias for its
        /// type, language and value columns to be addressed separately.
        /// </summary>
        public const string c_LegalFormStringAlias = "legalform_systemstring";
        public const string c_CurrentLegalSystemStringAlias = "currentlegalsystem_systemstring";
        public const string c_IntialLegalSystemStringAlias = "initiallegalsystem_systemstring";

        /// <summary>
        /// Mappings are built right after the base constructor, before any query method can run.
        /// </summary>
        public DACorpoMatterReport(DbStorage storage) : base(storage, c_Prefix, typeof(CorpoMatterReportAttributes))
        {
            this.ConstructMappings(c_Prefix, typeof(CorpoMatterReportAttributes));
            // The two-letter code of the current culture, e.g. "fr" for fr-CA, becomes the
            // language filter on all three system-string joins. Assigning Language later changes
            // every query built afterwards.
            this.Language = CultureInfo.CurrentCulture.TwoLetterISOLanguageName;
        }

        /// <summary>
        /// When null or empty, SearchWordResults is an empty text array. Otherwise each word is
        /// matched against intervenor names and the matter's search string.
        /// </summary>
        public string[] SearchText { get; set; }
        public string Language { get; set; }

        /// <summary>
        /// Data flows from the fixed SELECT list, through the search-results column and the shared
        /// virtual table, to optional criteria, sorting and paging. The criteria are rendered with
        /// this collector, so they resolve columns through the same mappings as the SELECT list.
        /// </summary>
        public override QueryBuilder BuildLoadQuery(ICriteria criteria, SortDescriptor sortDescriptor, int offset = 0, int limit = 0)
        {
            var queryBuilder = this.Storage.CreateQueryBuilder();

            queryBuilder += "SELECT ";
            // Every column is renamed to the report's own attribute name. Sort expressions and
            // result readers therefore work on report attributes, not matter columns.
            queryBuilder += this.Column(IndexedDataEntity.Matter, StandardAttributes.Id, true) + " AS " + this.Column(StandardAttributes.Id) + ", ";
            queryBuilder += this.Column(IndexedDataEntity.Matter, IndexedMatterAttributes.InfoBureauId, true) + " AS " + this.Column(CorpoMatterReportAttributes.InfoBureauId) + ", ";
            queryBuilder += this.Column(IndexedDataEntity.Matter, IndexedMatterAttributes.Number, true) + " AS " + this.Column(CorpoMatterReportAttributes.Number) + ", ";
            queryBuilder += this.Column(IndexedDataEntity.Matter, IndexedMatterAttributes.ClientActorId, true) + " AS " + this.Column(CorpoMatterReportAttributes.ClientActorId) + ", ";
            queryBuilder += this.Column(IndexedDataEntity.Matter, IndexedMatterAttributes.ERCActorId, true) + " AS " + this.Column(CorpoMatterReportAttributes.ERCActorId) + ", ";
            queryBuilder += this.Column(IndexedDataEntity.Matter, IndexedMatterAttributes.Description, true) + " AS " + this.Column(CorpoMatterReportAttributes.Description) + ", ";
            queryBuilder += this.Column(IndexedDataEntity.Matter, IndexedMatterAttributes.ResponsibleId, true) + " AS " + this.Column(CorpoMatterReportAttributes.ResponsibleId) + ", ";
            queryBuilder += this.Column(IndexedDataEntity.Matter, IndexedMatterAttributes.MatterState, true) + " AS " + this.Column(CorpoMatterReportAttributes.MatterState) + ", ";
            queryBuilder += this.Column(IndexedDataEntity.Matter, IndexedMatterAttributes.ClassificationDefIds, true) + " AS " + this.Column(CorpoMatterReportAttributes.ClassificationDefIds) + ", ";
            queryBuilder += this.Column(IndexedDataEntity.Matter, IndexedMatterAttributes.ClassificationItemIds, true) + " AS " + this.Column(CorpoMatterReportAttributes.ClassificationItemIds) + ", ";
            queryBuilder += this.Column(IndexedDataEntity.Matter, IndexedMatterAttributes.Start, true) + " AS " + this.Column(CorpoMatterReportAttributes.Start) + ", ";
            queryBuilder += this.Column(IndexedDataEntity.Matter, IndexedMatterAttributes.End, true) + " AS " + this.Column(CorpoMatterReportAttributes.End) + ", ";
            queryBuilder += this.Column(IndexedDataEntity.Matter, IndexedMatterAttributes.IsRestricted, true) + " AS " + this.Column(CorpoMatterReportAttributes.IsRestricted) + ", ";
            queryBuilder += this.Column(IndexedDataEntity.Matter, IndexedMatterAttributes.PricingMode, true) + " AS " + this.Column(CorpoMatterReportAttributes.PricingMode) + ", ";
            queryBuilder += this.Column(IndexedDataEntity.Matter, IndexedMatterAttributes.MatterFormId, true) + " AS " + this.Column(CorpoMatterReportAttributes.MatterFormId) + ", ";

            queryBuilder += this.Column(IndexedDataEntity.Matter, IndexedMatterAttributes.AssigneeIds, true) + " AS " + this.Column(CorpoMatterReportAttributes.AssigneeIds) + ", ";
            queryBuilder += this.Column(IndexedDataEntity.Matter, IndexedMatterAttributes.JurisMandatId, true) + " AS " + this.Column(CorpoMatterReportAttributes.JurisMandatId) + ", ";

            queryBuilder += this.Column(BusinessEntity.InfoBureau, InfoBureauAttributes.Identifiant, true) + " AS " + this.Column(CorpoMatterReportAttributes.InfoBureauIdentifiant) + ", ";

            // The same actor Name column is read through four aliases, one per role, and each maps
            // to a different report attribute.
            queryBuilder += this.Column(c_ResponsibleActorAlias, IndexedDataEntity.Actor, IndexedActorAttributes.Name) + " AS " + this.Column(CorpoMatterReportAttributes.ResponsibleName) + ", ";
            queryBuilder += this.Column(c_ClientResponsibleActorAlias, IndexedDataEntity.Actor, IndexedActorAttributes.Name) + " AS " + this.Column(CorpoMatterReportAttributes.ERCActorName) + ", ";
            queryBuilder += this.Column(c_ClientActorAlias, IndexedDataEntity.Actor, IndexedActorAttributes.Name) + " AS " + this.Column(CorpoMatterReportAttributes.ClientName) + ", ";
            queryBuilder += this.Column(c_CorpoActorAlias, IndexedDataEntity.Actor, IndexedActorAttributes.Name) + " AS " + this.Column(CorpoMatterReportAttributes.CorpoActorName) + ", ";
            // The corpo actor's Start value is exposed as the constitution date.
            queryBuilder += this.Column(c_CorpoActorAlias, IndexedDataEntity.Actor, IndexedActorAttributes.Start) + " AS " + this.Column(CorpoMatterReportAttributes.ConstitutionDate) + ", ";

            queryBuilder += this.Column(IndexedDataEntity.CorporationInfo, StandardAttributes.Id, true) + " AS " + this.Column(CorpoMatterReportAttributes.CorporationInfoId) + ", ";
            queryBuilder += this.Column(IndexedDataEntity.CorporationInfo, IndexedCorporationInfoAttributes.FinancialYearEnd, true) + " AS " + this.Column(CorpoMatterReportAttributes.FinancialYearEnd) + ", ";

            queryBuilder += this.Column(c_LegalFormStringAlias, ListEntity.SystemString, SystemStringAttributes.Value) + " AS " + this.Column(CorpoMatterReportAttributes.LegalFormValue) + ", ";
            queryBuilder += this.Column(c_CurrentLegalSystemStringAlias, ListEntity.SystemString, SystemStringAttributes.Value) + " AS " + this.Column(CorpoMatterReportAttributes.CurrentLegalSystemValue) + ", ";
            queryBuilder += this.Column(c_IntialLegalSystemStringAlias, ListEntity.SystemString, SystemStringAttributes.Value) + " AS " + this.Column(CorpoMatterReportAttributes.InitialLegalSystemValue) + ", ";

            // Moving the date to year 2000, a leap year, makes equal month-day pairs give equal
            // numbers whatever the original year. For 2023-06-30, 2023 - 2000 = 23, so subtracting
            // 23 years gives 2000-06-30, day 182. For 1995-12-31, the factor is -5, so the date
            // moves forward to 2000-12-31, day 366. A null year end gives null.
            queryBuilder += "date_part('doy', (" + //Convert this to the day of the year
                this.Column(IndexedDataEntity.CorporationInfo, IndexedCorporationInfoAttributes.FinancialYearEnd, true) + //Take the year end
                " - interval '1 year' * (date_part('year', " + this.Column(IndexedDataEntity.CorporationInfo, IndexedCorporationInfoAttributes.FinancialYearEnd, true) + // Reset the year to 2000
                ") - 2000))) AS " + this.Column(CorpoMatterReportAttributes.FinancialYearEndDayOfYear) + ", ";

            // This column is appended without a trailing comma, so it must stay the last item
            // before FROM. Every earlier column ends with ", ".
            this.AppendSearchWordResults(queryBuilder);

            queryBuilder += "FROM ";

            queryBuilder += this.BuildVirtualTableQuery();

            // Criteria are added only when present and non-empty, so the query stays valid without
            // them.
            if (criteria != null && !criteria.IsEmpty)
            {
                queryBuilder.AppendWhereOrAnd();
                queryBuilder += criteria.ToString(this);
            }

            // sortDescriptor is read without a null check, so callers must pass an instance. With
            // no sort entries, rows come ordered by matter number ascending.
            if (sortDescriptor.Count == 0)
            {
                queryBuilder += "ORDER BY " + this.Column(IndexedDataEntity.Matter, IndexedMatterAttributes.Number, true) + " ASC ";
            }
            else
            {
                this.AppendSortExpression(queryBuilder, null, sortDescriptor);
            }

            // Offset and limit default to 0 and are passed straight to the base helper.
            this.AppendOffsetLimit(queryBuilder, offset, limit);
            return queryBuilder;
        }

        /// <summary>
        /// Uses the same virtual table and criteria as the load query, so the count matches the
        /// rows it can return. It does not sort or page.
        /// </summary>
        public override QueryBuilder BuildCountQuery(ICriteria criteria)
        {
            var queryBuilder = this.Storage.CreateQueryBuilder();
            queryBuilder += "SELECT COUNT(*) FROM ";
            queryBuilder += this.BuildVirtualTableQuery();

            if (criteria != null && !criteria.IsEmpty)
            {
                queryBuilder.AppendWhereOrAnd();
                queryBuilder += criteria.ToString(this);
            }

            return queryBuilder;
        }

        /// <summary>
        /// Only Id, Description, Number, InfoBureauId and ClientName produce columns. Any other
        /// attribute is skipped, separating comma included.
        /// </summary>
        public override QueryBuilder BuildAttributeQuery(IEnumerable<Enum> attributes, ICriteria criteria, SortDescriptor sortDescriptor, int offset = 0, int limit = 0)
        {
            var queryBuilder = this.Storage.CreateQueryBuilder();

            queryBuilder += "SELECT ";
            // The flag flips only after a supported attribute is written. Output columns follow
            // the caller's order, e.g. [Number, Start, Id] yields Number then Id.
            var isFirst = true;
            foreach (var attribute in attributes)
            {
                // Unlike BuildLoadQuery, no search-results column is added, so SearchText has no
                // effect here.
                if (!attribute.Equals(StandardAttributes.Id) && !attribute.Equals(CorpoMatterReportAttributes.Description) && !attribute.Equals(CorpoMatterReportAttributes.Number) && !attribute.Equals(CorpoMatterReportAttributes.InfoBureauId) && !attribute.Equals(CorpoMatterReportAttributes.ClientName))
                    continue;

                if (!isFirst)
                    queryBuilder += ", ";
                else
                    isFirst = false;

                if (attribute.Equals(StandardAttributes.Id))
                {
                    queryBuilder += this.Column(IndexedDataEntity.Matter, StandardAttributes.Id, true) + " AS " + this.Column(StandardAttributes.Id);
                }
                else if (attribute.Equals(CorpoMatterReportAttributes.Description))
                {
                    queryBuilder += this.Column(IndexedDataEntity.Matter, IndexedMatterAttributes.Description, true) + " AS " + this.Column(CorpoMatterReportAttributes.Description);
                }
                else if (attribute.Equals(CorpoMatterReportAttributes.Number))
                {
                    queryBuilder += this.Column(IndexedDataEntity.Matter, IndexedMatterAttributes.Number, true) + " AS " + this.Column(CorpoMatterReportAttributes.Number);
                }
                else if (attribute.Equals(CorpoMatterReportAttributes.InfoBureauId))
                {
                    queryBuilder += this.Column(IndexedDataEntity.Matter, IndexedMatterAttributes.InfoBureauId, true) + " AS " + this.Column(CorpoMatterReportAttributes.InfoBureauId);
                }
                else if (attribute.Equals(CorpoMatterReportAttributes.ClientName))
                {
                    // ClientName comes from the client actor join, which is why this query also
                    // needs the full virtual table.
                    queryBuilder += this.Column(c_ClientActorAlias, IndexedDataEntity.Actor, IndexedActorAttributes.Name) + " AS " + this.Column(CorpoMatterReportAttributes.ClientName);
                }
            }

            queryBuilder += "FROM ";

            queryBuilder += this.BuildVirtualTableQuery();

            if (criteria != null && !criteria.IsEmpty)
            {
                queryBuilder.AppendWhereOrAnd();
                queryBuilder += criteria.ToString(this);
            }

            if (sortDescriptor.Count == 0)
            {
                queryBuilder += "ORDER BY " + this.Column(IndexedDataEntity.Matter, IndexedMatterAttributes.Number, true) + " ASC ";
            }
            else
            {
                this.AppendSortExpression(queryBuilder, null, sortDescriptor);
            }

            this.AppendOffsetLimit(queryBuilder, offset, limit);
            return queryBuilder;
        }

        /// <summary>
        /// Every join is a LEFT JOIN, so a matter missing a bureau, actor, corporation info or
        /// localized string still appears, with nulls in those columns.
        /// </summary>
        public override string BuildVirtualTableQuery()
        {
            var queryBuilder = this.Storage.CreateQueryBuilder();
            queryBuilder += this.TableName(IndexedDataEntity.Matter);
            queryBuilder += "LEFT JOIN " + this.TableName(BusinessEntity.InfoBureau) + " ON " + this.Column(BusinessEntity.InfoBureau, StandardAttributes.Id, true)
                + " = " + this.Column(IndexedDataEntity.Matter, IndexedMatterAttributes.InfoBureauId, true);
            // The actor table is joined four times under distinct aliases, for client,
            // responsible, client responsible and corpo actor.
            queryBuilder += "LEFT JOIN " + this.TableName(IndexedDataEntity.Actor) + " AS " + c_ClientActorAlias + " ON " + this.Column(IndexedDataEntity.Matter, IndexedMatterAttributes.ClientActorId, true)
                + " = " + this.Column(c_ClientActorAlias, IndexedDataEntity.Actor, StandardAttributes.Id);
            queryBuilder += "LEFT JOIN " + this.TableName(IndexedDataEntity.Actor) + " AS " + c_ResponsibleActorAlias + " ON " + this.Column(IndexedDataEntity.Matter, IndexedMatterAttributes.ResponsibleId, true)
                + " = " + this.Column(c_ResponsibleActorAlias, IndexedDataEntity.Actor, StandardAttributes.Id);
            queryBuilder += "LEFT JOIN " + this.TableName(IndexedDataEntity.Actor) + " AS " + c_ClientResponsibleActorAlias + " ON " + this.Column(IndexedDataEntity.Matter, IndexedMatterAttributes.ERCActorId, true)
                + " = " + this.Column(c_ClientResponsibleActorAlias, IndexedDataEntity.Actor, StandardAttributes.Id);
            queryBuilder += "LEFT JOIN " + this.TableName(IndexedDataEntity.Actor) + " AS " + c_CorpoActorAlias + " ON " + this.Column(IndexedDataEntity.Matter, IndexedMatterAttributes.CorpoActorId, true)
                + " = " + this.Column(c_CorpoActorAlias, IndexedDataEntity.Actor, StandardAttributes.Id);
            // Corporation info is keyed by its actor id against the matter's corpo actor id, the
            // same key the corpo_actor join uses.
            queryBuilder += "LEFT JOIN " + this.TableName(IndexedDataEntity.CorporationInfo) + " ON " + this.Column(IndexedDataEntity.CorporationInfo, IndexedCorporationInfoAttributes.ActorId, true) + " = " + this.Column(IndexedDataEntity.Matter, IndexedMatterAttributes.CorpoActorId, true);
            // A system string matches only when type, language and string id all agree. If no row
            // exists for the current Language, the legal form value is null rather than falling
            // back to another language.
            queryBuilder += "LEFT JOIN " + this.TableName(ListEntity.SystemString) + " AS " + c_LegalFormStringAlias + " ON " + this.Column(c_LegalFormStringAlias, ListEntity.SystemString, SystemStringAttributes.Type) + " = " + queryBuilder.FormatParam("corpo_legal_form") + " AND " + this.Column(c_LegalFormStringAlias, ListEntity.SystemString, SystemStringAttributes.Language) + " = " + queryBuilder.FormatParam(this.Language)
                + " AND " + this.Column(c_LegalFormStringAlias, ListEntity.SystemString, SystemStringAttributes.StringId) + " = " + this.Column(IndexedDataEntity.CorporationInfo, IndexedCorporationInfoAttributes.LegalFormId, true);
            // The current and initial legal system joins share the "corpo_legal_system" type and
            // differ only in which corporation info id they match.
            queryBuilder += "LEFT JOIN " + this.TableName(ListEntity.SystemString) + " AS " + c_CurrentLegalSystemStringAlias + " ON " + this.Column(c_CurrentLegalSystemStringAlias, ListEntity.SystemString, SystemStringAttributes.Type) + " = " + queryBuilder.FormatParam("corpo_legal_system") + " AND " + this.Column(c_CurrentLegalSystemStringAlias, ListEntity.SystemString, SystemStringAttributes.Language) + " = " + queryBuilder.FormatParam(this.Language)
                + " AND " + this.Column(c_CurrentLegalSystemStringAlias, ListEntity.SystemString, SystemStringAttributes.StringId) + " = " + this.Column(IndexedDataEntity.CorporationInfo, IndexedCorporationInfoAttributes.CurrentLegalSystemId, true);
            queryBuilder += "LEFT JOIN " + this.TableName(ListEntity.SystemString) + " AS " + c_IntialLegalSystemStringAlias + " ON " + this.Column(c_IntialLegalSystemStringAlias, ListEntity.SystemString, SystemStringAttributes.Type) + " = " + queryBuilder.FormatParam("corpo_legal_system") + " AND " + this.Column(c_IntialLegalSystemStringAlias, ListEntity.SystemString, SystemStringAttributes.Language) + " = " + queryBuilder.FormatParam(this.Language)
                + " AND " + this.Column(c_IntialLegalSystemStringAlias, ListEntity.SystemString, SystemStringAttributes.StringId) + " = " + this.Column(IndexedDataEntity.CorporationInfo, IndexedCorporationInfoAttributes.IntialLegalSystemId, true);

            // The type restriction sits in the shared source, so count, id, sync-filter and
            // attribute queries are limited the same way as the load query.
            queryBuilder += "WHERE " + this.Column(IndexedDataEntity.Matter, IndexedMatterAttributes.TypeSystemId, true) + " = " + queryBuilder.FormatParam(10); // Only CORPO

            // The text is returned with trailing semicolons removed, because callers embed it
            // after "FROM " and append more clauses.
            return queryBuilder.CommandText.TrimEnd(';');
        }

        /// <summary>
        /// Builds one SELECT column per usable filter over the same source, with criteria but no
        /// ordering or paging. Date range filters and filters without an attribute add no column.
        /// </summary>
        public override QueryBuilder BuildQueryForSyncFilters(ICriteria criteria, FilterCollection filters)
        {
            // One set is shared by every AddFilterColumn call in this query, so each call sees
            // what earlier filters have already added.
            HashSet<Enum> alreadyAdded = new HashSet<Enum>();

            var queryBuilder = this.Storage.CreateQueryBuilder();

            queryBuilder += "SELECT ";
            foreach (var genericFilter in filters)
            {
                if (genericFilter is DateRangeFilter || genericFilter is MultiDateRangeFilter)
                    continue;

                if (genericFilter.Attribute == null)
                    continue;

                // Don't sync editable filters, since the edited values may reside locally
                if (genericFilter is MultiFilter && ((MultiFilter)genericFilter).IsEditable)
                    continue;

                this.AddFilterColumn(queryBuilder, genericFilter, genericFilter.Entity, genericFilter.Attribute, alreadyAdded, genericFilter.AsAlias, genericFilter.TableAlias, false);
                // A MultiFilter that allows an empty item and names an AttributeOnEmpty gets a
                // second column. Its alias falls back to the filter's own AsAlias when
                // AsAliasOnEmpty is null.
                if (genericFilter is MultiFilter && ((MultiFilter)genericFilter).AllowEmptyItem && ((MultiFilter)genericFilter).AttributeOnEmpty != null)
                {
                    var attribute = ((MultiFilter)genericFilter).AttributeOnEmpty;
                    var asAlias = ((MultiFilter)genericFilter).AsAliasOnEmpty ?? genericFilter.AsAlias;
                    this.AddFilterColumn(queryBuilder, genericFilter, genericFilter.Entity, attribute, alreadyAdded, asAlias, genericFilter.TableAlias, true);
                }
            }

            queryBuilder += "FROM " + this.BuildVirtualTableQuery();

            if (criteria != null && !criteria.IsEmpty)
            {
                queryBuilder.AppendWhereOrAnd();
                queryBuilder += criteria.ToString(this);
            }

            return queryBuilder;
        }

        /// <summary>
        /// Selects a single column, distinct by default, from the shared source and orders by that
        /// same column. A null alias is passed unchanged to Column.
        /// </summary>
        public override QueryBuilder BuildGetIdsQuery(Enum entity, Enum idAttributes, string alias = null, ICriteria criteria = null, bool selectDistinct = true)
        {
            var queryBuilder = this.Storage.CreateQueryBuilder();

            queryBuilder += (selectDistinct ? "SELECT DISTINCT " : "SELECT ") + this.Column(alias, entity, idAttributes);
            queryBuilder += "FROM " + this.BuildVirtualTableQuery();

            if (criteria != null && !criteria.IsEmpty)
            {
                queryBuilder.AppendWhereOrAnd();
                queryBuilder += criteria.ToString(this);
            }

            queryBuilder += " ORDER BY " + this.Column(alias, entity, idAttributes);
            return queryBuilder;
        }

        /// <summary>
        /// Builds one text-array column per matter as the UNION of two subqueries. UNION drops
        /// duplicates between them. Matching is case- and accent-insensitive through
        /// lower(unaccent(...)), and every word is bound as a parameter wrapped in % for substring
        /// matching.
        /// </summary>
        private void AppendSearchWordResults(QueryBuilder queryBuilder)
        {
            if (this.SearchText != null && this.SearchText.Length > 0)
            {
                // The first subquery is correlated to the outer matter row through the
                // intervenor's matter id. It collects distinct names of that matter's intervenor
                // actors.
                queryBuilder += "ARRAY(SELECT DISTINCT " + this.Column(c_IntervenorActorAlias, IndexedDataEntity.Actor, IndexedActorAttributes.Name);
                queryBuilder += "FROM " + this.TableName(MatterEntity.Intervenor);
                queryBuilder += "LEFT JOIN " + this.TableName(IndexedDataEntity.Actor) + " AS " + c_IntervenorActorAlias;
                queryBuilder += "ON " + this.Column(c_IntervenorActorAlias, IndexedDataEntity.Actor, StandardAttributes.Id);
                queryBuilder += "= " + this.Column(MatterEntity.Intervenor, IntervenorAttributes.ActorId, true);
                queryBuilder += "WHERE " + this.Column(MatterEntity.Intervenor, IntervenorAttributes.MatterId, true);
                queryBuilder += "= " + this.Column(IndexedDataEntity.Matter, StandardAttributes.Id, true);
                queryBuilder += "AND (";
                bool isFirst = true;
                // Words are joined with OR, so an intervenor name matches when it contains any
                // word. For ["dup", "inc"], a name containing only "inc" is returned.
                foreach (var searchWord in this.SearchText)
                {
                    if (!isFirst)
                    {
                        queryBuilder += "OR";
                    }
                    else
                    {
                        isFirst = false;
                    }

                    queryBuilder += "lower(unaccent(" + this.Column(c_IntervenorActorAlias, IndexedDataEntity.Actor, IndexedActorAttributes.Name) + "))";
                    // Inside the parameter, a % or _ typed in a word still acts as a LIKE
                    // wildcard.
                    queryBuilder += "LIKE lower(unaccent(" + queryBuilder.FormatParam("%" + searchWord + "%") + "))";
                }

                // Closes the parenthesis opened after "AND (", keeping the OR group separate from
                // the matter-id condition.
                queryBuilder += ")";

                // The second subquery unnests the matter's SearchParts. Its condition tests the
                // matter's SearchString, not each part, so the parts are all included or all left
                // out.
                queryBuilder += "UNION SELECT UNNEST(" + this.Column(IndexedDataEntity.Matter, StandardIndexedAttributes.SearchParts, true) + ") WHERE";
                isFirst = true;
                // Words are joined with AND here, so the search string must contain every word.
                // For ["dup", "inc"], both must appear.
                foreach (var searchWord in this.SearchText)
                {
                    if (!isFirst)
                    {
                        queryBuilder += "AND";
                    }
                    else
                    {
                        isFirst = false;
                    }

                    queryBuilder += "lower(unaccent(" + this.Column(IndexedDataEntity.Matter, StandardIndexedAttributes.SearchString, true) + ")) LIKE lower(unaccent(" + queryBuilder.FormatParam("%" + searchWord + "%") + "))";
                }

                // Closes the ARRAY( opened at the start of the subquery.
                queryBuilder += ")";
            }
            else
            {
                // An empty array cast to text[] keeps the column present and of the same type
                // whether or not a search is active.
                queryBuilder += "ARRAY[]::text[]";
            }

            // The alias is appended in both branches, so the column name stays the same.
            queryBuilder += " AS " + this.Column(CorpoMatterReportAttributes.SearchWordResults);
        }
    }
}
