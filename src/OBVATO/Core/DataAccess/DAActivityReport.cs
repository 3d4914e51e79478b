/*
 * Builds the SQL text for an activity report. Every query reads from one shared FROM clause made
 * by BuildVirtualTableQuery, which joins each activity to its matter, InfoBureau row, activity
 * definition, three actor roles, planning and addresses. BuildLoadQuery selects the full report
 * row, BuildAttributeQuery a reduced column set, BuildCountQuery the row count,
 * BuildQueryForSyncFilters the filter columns and BuildGetIdsQuery a sorted id list. Each of these
 * adds the caller's criteria as a WHERE clause when the criteria is non-null and non-empty.
 * FetchSrcTransId is read while the join list is assembled, so it must be set before any query is
 * built.
 */
namespace OBVATO.Core.DataAccess
{
    using OBVATO.Core.DataObjects;
    using OBVATO.Core.Filter;
    using OBVATO.Core.Storage;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Classe de gestion de l'accès aux données pour le rapport d'activité
    /// </summary>
    internal class DAActivityReport : DataAccessCollector
    {
        /// <summary>
        /// Préfixe des colonnes.
        /// </summary>
        public const string c_Prefix = "actr";

        /// <summary>
        /// Préfixe pour l'adresse.
        /// </summary>
        public const string c_AddressPrefix = "address";

        /// <summary>
        /// Préfixe pour l'adresse d'amérique du nord.
        /// </summary>
        public const string c_NAAddressPrefix = "naaddress";

        /// <summary>
        /// Préfixe pour l'acteur de l'adresse.
        /// </summary>
        public const string c_AddressActorPrefix = "addact";

        /// <summary>
        /// Initialise une nouvelle instance de la classe <see cref="DAActivityReport"/>
        /// </summary>
        /// <param name="storage">Le pilote de base de données.</param>
        public DAActivityReport(DbStorage storage)
            : base(storage, c_Prefix, typeof(ActivityReportAttributes))
        {
            // Mappings are built from the same prefix and attribute type passed to the base
            // constructor, so both are keyed on c_Prefix and ActivityReportAttributes.
            this.ConstructMappings(c_Prefix, typeof(ActivityReportAttributes));
        }

        /// <summary>
        /// Obtient ou établit si on récupère les informations de la transaction source pour les honoraires.
        /// </summary>
        public Boolean FetchSrcTransId { get; set; }

        /// <summary>
        /// Construit la requête pour charger.
        /// </summary>
        /// <param name="criteria">Le critère utilisé pour la recherche.</param>
        /// <param name="sortDescriptor">Descripteur pour le tri des résultats.</param>
        /// <param name="offset">Le décalage pour la requête.</param>
        /// <param name="limit">La limite pour la requête.</param>
        /// <returns>La requête construite.</returns>
        public override QueryBuilder BuildLoadQuery(ICriteria criteria, SortDescriptor sortDescriptor, Int32 offset = 0, Int32 limit = 0)
        {
            // This builder also formats the Activity class id parameter in the note subquery
            // below, so that parameter belongs to the same command as the text.
            QueryBuilder queryBuilder = this.Storage.CreateQueryBuilder();
            queryBuilder += "SELECT ";
            // Each select item pairs a column of a joined source table with an alias named after
            // an ActivityReportAttributes member, so selected values line up with the report's
            // attribute mapping.
            queryBuilder += this.Column(IndexedDataEntity.Activity, StandardAttributes.Id, true) + " AS " + this.Column(StandardAttributes.Id) + ", ";
            queryBuilder += this.Column(IndexedDataEntity.Activity, IndexedActivityAttributes.Description, true) + " AS " + this.Column(ActivityReportAttributes.Description) + ", ";
            queryBuilder += this.Column(IndexedDataEntity.Activity, IndexedActivityAttributes.AssigneeActorIds, true) + " AS " + this.Column(ActivityReportAttributes.AssigneeActorIds) + ", ";
            queryBuilder += this.Column(IndexedDataEntity.Activity, IndexedActivityAttributes.PlanningId, true) + " AS " + this.Column(ActivityReportAttributes.PlanningId) + ", ";
            queryBuilder += this.Column(IndexedDataEntity.Planning, IndexedPlanningAttributes.Name, true) + " AS " + this.Column(ActivityReportAttributes.PlanningName) + ", ";
            queryBuilder += this.Column(IndexedDataEntity.Activity, IndexedActivityAttributes.MatterId, true) + " AS " + this.Column(ActivityReportAttributes.MatterId) + ", ";
            queryBuilder += this.Column(IndexedDataEntity.Activity, IndexedActivityAttributes.TimeTableTemplateId, true) + " AS " + this.Column(ActivityReportAttributes.TimeTableTemplateId) + ", ";
            queryBuilder += this.Column(IndexedDataEntity.Activity, IndexedActivityAttributes.DefinitionId, true) + " AS " + this.Column(ActivityReportAttributes.DefinitionId) + ", ";
            queryBuilder += this.Column(IndexedDataEntity.Activity, IndexedActivityAttributes.StartTime, true) + " AS " + this.Column(ActivityReportAttributes.StartTime) + ", ";
            queryBuilder += this.Column(IndexedDataEntity.Activity, IndexedActivityAttributes.EndTime, true) + " AS " + this.Column(ActivityReportAttributes.EndTime) + ", ";
            queryBuilder += this.Column(IndexedDataEntity.Activity, IndexedActivityAttributes.AllDay, true) + " AS " + this.Column(ActivityReportAttributes.AllDay) + ", ";
            queryBuilder += this.Column(IndexedDataEntity.Activity, IndexedActivityAttributes.IsCompleted, true) + " AS " + this.Column(ActivityReportAttributes.IsCompleted) + ", ";
            queryBuilder += this.Column(IndexedDataEntity.Activity, IndexedActivityAttributes.IsImmutable, true) + " AS " + this.Column(ActivityReportAttributes.IsImmutable) + ", ";
            queryBuilder += this.Column(IndexedDataEntity.Activity, IndexedActivityAttributes.InvoiceId, true) + " AS " + this.Column(ActivityReportAttributes.InvoiceId) + ", ";
            queryBuilder += this.Column(IndexedDataEntity.Activity, IndexedActivityAttributes.Debours, true) + " AS " + this.Column(ActivityReportAttributes.Debours) + ", ";
            queryBuilder += this.Column(IndexedDataEntity.Activity, IndexedActivityAttributes.State, true) + " AS " + this.Column(ActivityReportAttributes.State) + ", ";
            // Matter columns come from an inner join, so every returned row has a matter behind
            // these values.
            queryBuilder += this.Column(IndexedDataEntity.Matter, IndexedMatterAttributes.Number, true) + " AS " + this.Column(ActivityReportAttributes.MatterNumber) + ", ";
            queryBuilder += this.Column(IndexedDataEntity.Matter, IndexedMatterAttributes.Description, true) + " AS " + this.Column(ActivityReportAttributes.MatterDescription) + ", ";
            // The same Actor table is joined three times under the aliases client_actor,
            // responsible_actor and client_responsible_actor, so each column must name its alias;
            // these are LEFT JOINs, so a matter with no actor in a role gives NULL here rather
            // than dropping the row.
            queryBuilder += this.Column("client_actor", IndexedDataEntity.Actor, IndexedActorAttributes.Name) + " AS " + this.Column(ActivityReportAttributes.MatterClientName) + ", ";
            queryBuilder += this.Column("responsible_actor", IndexedDataEntity.Actor, IndexedActorAttributes.Name) + " AS " + this.Column(ActivityReportAttributes.MatterResponsibleName) + ", ";
            queryBuilder += this.Column("client_responsible_actor", IndexedDataEntity.Actor, IndexedActorAttributes.Name) + " AS " + this.Column(ActivityReportAttributes.MatterClientResponsibleName) + ", ";
            // Role ids come from the same aliased joins as the names above and are NULL when the
            // matter has no actor in that role.
            queryBuilder += this.Column("responsible_actor", IndexedDataEntity.Actor, StandardAttributes.Id) + " AS " + this.Column(ActivityReportAttributes.MatterResponsibleId) + ", ";
            queryBuilder += this.Column("client_responsible_actor", IndexedDataEntity.Actor, StandardAttributes.Id) + " AS " + this.Column(ActivityReportAttributes.MatterClientResponsibleId) + ", ";
            queryBuilder += this.Column(IndexedDataEntity.Matter, IndexedMatterAttributes.PricingMode, true) + " AS " + this.Column(ActivityReportAttributes.PricingMode) + ", ";
            queryBuilder += this.Column(BusinessEntity.InfoBureau, InfoBureauAttributes.Identifiant, true) + " AS " + this.Column(ActivityReportAttributes.InfoBureauIdentifiant) + ", ";
            queryBuilder += this.Column(BusinessEntity.InfoBureau, InfoBureauAttributes.Identifiant, true) + " AS " + this.Column(ActivityReportAttributes.InfoBureauIdentifiant) + ", ";
            // Definition columns come from the inner-joined ActivityDefinition, so no report row
            // lacks its definition.
            queryBuilder += this.Column(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.Code, true) + " AS " + this.Column(ActivityReportAttributes.DefinitionCode) + ", ";
            queryBuilder += this.Column(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.IsOutlay, true) + " AS " + this.Column(ActivityReportAttributes.IsOutlay) + ", ";
            queryBuilder += this.Column(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.IsFacturable, true) + " AS " + this.Column(ActivityReportAttributes.IsFacturable) + ", ";
            queryBuilder += this.Column(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.IsLegalFees, true) + " AS " + this.Column(ActivityReportAttributes.IsLegalFee) + ", ";
            queryBuilder += this.Column(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.Color, true) + " AS " + this.Column(ActivityReportAttributes.CodeColor) + ", ";
            // Evaluates to true when the activity's definition has a SystemId and false when that
            // column is NULL.
            queryBuilder += "(" + this.Column(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.SystemId, true) + " IS NOT NULL)" + this.Column(ActivityReportAttributes.IsSystem) + ", ";
            // Correlated subquery: for each activity it keeps the value of the newest non-deleted
            // note whose object class id is the Activity class id and whose object id is this
            // activity's id, ordering by note date descending and taking one row; an activity with
            // no such note gets NULL.
            queryBuilder += "(SELECT " + this.Column(BusinessEntity.Note, NoteAttributes.Value, true) + " FROM " + this.TableName(BusinessEntity.Note) + " WHERE " + this.Column(BusinessEntity.Note, NoteAttributes.ObjectClassId, true) + " = " + queryBuilder.FormatParam(OBVATO.Classes.ClassIds.Get(typeof(Activity)), false) + " AND " + this.Column(BusinessEntity.Note, NoteAttributes.ObjectId, true) + " = " + this.Column(IndexedDataEntity.Activity, StandardAttributes.Id, true) + " AND NOT " + this.Column(BusinessEntity.Note, TrackingAttributes.Deleted, true) + " ORDER BY " + this.Column(BusinessEntity.Note, NoteAttributes.Date, true) + " DESC LIMIT 1) AS " + this.Column(ActivityReportAttributes.Note);

            // Every query in this class splices in BuildVirtualTableQuery here, so a join added
            // there is seen by all of them.
            queryBuilder += "FROM ";
            queryBuilder += this.BuildVirtualTableQuery();

            // Null or empty criteria adds no WHERE clause, so every row of the joined tables is
            // returned.
            if (criteria != null && !criteria.IsEmpty)
            {
                queryBuilder += " WHERE ";
                queryBuilder += criteria.ToString(this);
            }

            // With no sort keys the newest activities by start time come first; any key in the
            // descriptor replaces this default entirely.
            if (sortDescriptor.Count == 0)
            {
                queryBuilder += "ORDER BY " + this.Column(IndexedDataEntity.Activity, IndexedActivityAttributes.StartTime, true) + " DESC ";
            }
            else
            {
                this.AppendSortExpression(queryBuilder, null, sortDescriptor);
            }

            // Offset and limit are appended after the ordering, so paging applies to the sorted
            // result.
            this.AppendOffsetLimit(queryBuilder, offset, limit, false);

            return queryBuilder;
        }

        /// <summary>
        /// Construit la requête pour compter le nombre de rangées.
        /// </summary>
        /// <param name="criteria">Le critère utilisé pour la recherche.</param>
        /// <returns>La requête construite.</returns>
        public override QueryBuilder BuildCountQuery(ICriteria criteria)
        {
            // Counts rows of the same joined table under the same criteria as BuildLoadQuery, so a
            // count and a page of results agree; ordering and paging are not needed for a count.
            QueryBuilder queryBuilder = this.Storage.CreateQueryBuilder();

            queryBuilder += "SELECT COUNT(*) FROM ";
            queryBuilder += this.BuildVirtualTableQuery();

            if (criteria != null && !criteria.IsEmpty)
            {
                queryBuilder += " WHERE ";
                queryBuilder += criteria.ToString(this);
            }

            return queryBuilder;
        }

        /// <summary>
        /// Construit la requête pour obtenir les valeurs des attributs.
        /// </summary>
        /// <param name="attributes">Les attributs à sélectionner.</param>
        /// <param name="criteria">Le critère utilisé pour la recherche.</param>
        /// <param name="sortDescriptor">Descripteur pour le tri des résultats.</param>
        /// <param name="offset">Le décalage pour la requête.</param>
        /// <param name="limit">La limite pour la requête.</param>
        /// <returns>La requête construite.</returns>
        public override QueryBuilder BuildAttributeQuery(IEnumerable<Enum> attributes, ICriteria criteria, SortDescriptor sortDescriptor, Int32 offset = 0, Int32 limit = 0)
        {
            // Selects a subset of the report columns with the same alias naming as BuildLoadQuery.
            QueryBuilder queryBuilder = this.Storage.CreateQueryBuilder();
            queryBuilder += "SELECT ";

            Boolean first = true;
            // Only Id and Description produce a column; any other attribute is skipped, so a
            // separator is written only between columns.
            foreach (Enum attr in attributes)
            {
                if (!attr.Equals(StandardAttributes.Id) && !attr.Equals(ActivityReportAttributes.Description))
                {
                    continue;
                }

                // Example: attributes Id, StartTime, Description give the Id column, a comma, then
                // the Description column; StartTime is skipped before first is touched. If
                // attributes holds neither Id nor Description, no column is written after SELECT.
                if (!first)
                {
                    queryBuilder += ", ";
                }
                else
                {
                    first = false;
                }

                if (attr.Equals(StandardAttributes.Id))
                {
                    queryBuilder += this.Column(IndexedDataEntity.Activity, StandardAttributes.Id, true) + " AS " + this.Column(StandardAttributes.Id);
                }
                else if (attr.Equals(ActivityReportAttributes.Description))
                {
                    queryBuilder += this.Column(IndexedDataEntity.Activity, IndexedActivityAttributes.Description, true) + " AS " + this.Column(ActivityReportAttributes.Description);
                }
            }

            queryBuilder += "FROM ";
            queryBuilder += this.BuildVirtualTableQuery();

            if (criteria != null && !criteria.IsEmpty)
            {
                queryBuilder += " WHERE ";
                queryBuilder += criteria.ToString(this);
            }

            // Same default ordering and descriptor handling as BuildLoadQuery.
            if (sortDescriptor.Count == 0)
            {
                queryBuilder += "ORDER BY " + this.Column(IndexedDataEntity.Activity, IndexedActivityAttributes.StartTime, true) + " DESC ";
            }
            else
            {
                this.AppendSortExpression(queryBuilder, null, sortDescriptor);
            }

            // Paging follows the ordering here as well.
            this.AppendOffsetLimit(queryBuilder, offset, limit, false);

            return queryBuilder;
        }

        /// <summary>
        /// Construit la requête de la table virtuelle.
        /// </summary>
        /// <returns>La chaine de la requête de la table virtuelle.</returns>
        public override String BuildVirtualTableQuery()
        {
            // The FROM body is built on a separate builder and only its text is returned, so
            // callers can splice it into their own builders after "FROM ".
            QueryBuilder queryBuilder = this.Storage.CreateQueryBuilder();

            queryBuilder += this.TableName(IndexedDataEntity.Activity);
            // This join and the InfoBureau and ActivityDefinition joins below are inner joins, so
            // an activity is left out of every report query when its matter, that matter's
            // InfoBureau row or its definition has no matching row.
            queryBuilder += "JOIN " + this.TableName(IndexedDataEntity.Matter) + " ON " + this.Column(IndexedDataEntity.Matter, StandardAttributes.Id, true) + " = " + this.Column(IndexedDataEntity.Activity, IndexedActivityAttributes.MatterId, true);
            // One Actor join per matter role, keyed on ClientActorId, ResponsibleId and
            // ERCActorId; each alias must stay distinct, since the select list and criteria refer
            // to it by name.
            queryBuilder += "LEFT JOIN " + this.TableName(IndexedDataEntity.Actor) + " AS client_actor ON " + this.Column(IndexedDataEntity.Matter, IndexedMatterAttributes.ClientActorId, true) + " = " + this.Column("client_actor", IndexedDataEntity.Actor, StandardAttributes.Id);
            queryBuilder += "LEFT JOIN " + this.TableName(IndexedDataEntity.Actor) + " AS responsible_actor ON " + this.Column(IndexedDataEntity.Matter, IndexedMatterAttributes.ResponsibleId, true) + " = " + this.Column("responsible_actor", IndexedDataEntity.Actor, StandardAttributes.Id);
            queryBuilder += "LEFT JOIN " + this.TableName(IndexedDataEntity.Actor) + " AS client_responsible_actor ON " + this.Column(IndexedDataEntity.Matter, IndexedMatterAttributes.ERCActorId, true) + " = " + this.Column("client_responsible_actor", IndexedDataEntity.Actor, StandardAttributes.Id);
            queryBuilder += "JOIN " + this.TableName(BusinessEntity.InfoBureau) + " ON " + this.Column(BusinessEntity.InfoBureau, StandardAttributes.Id, true) + " = " + this.Column(IndexedDataEntity.Matter, IndexedMatterAttributes.InfoBureauId, true);
            queryBuilder += "JOIN " + this.TableName(EventEntity.ActivityDefinition) + " ON " + this.Column(EventEntity.ActivityDefinition, StandardAttributes.Id, true) + " = " + this.Column(IndexedDataEntity.Activity, IndexedActivityAttributes.DefinitionId, true);

            // Planning and address are LEFT JOINs, so activities without them are kept; the
            // Address table gets the alias in c_AddressPrefix so the address-actor join below can
            // refer to it.
            queryBuilder += "LEFT JOIN " + this.TableName(IndexedDataEntity.Planning) + " ON " + this.Column(IndexedDataEntity.Planning, StandardAttributes.Id, true) + " = " + this.Column(IndexedDataEntity.Activity, IndexedActivityAttributes.PlanningId, true);
            queryBuilder += "LEFT JOIN " + this.TableName(BusinessEntity.Address) + " AS " + c_AddressPrefix + " ON " + this.Column(c_AddressPrefix, BusinessEntity.Address, StandardAttributes.Id) + " = " + this.Column(IndexedDataEntity.Activity, IndexedActivityAttributes.AddressId, true);

            // Only when FetchSrcTransId is true is the EventEntity activity row joined on the same
            // id; as a LEFT JOIN it removes no rows, but criteria or columns that name that table
            // need the flag set because the table is otherwise absent from the FROM clause.
            if (this.FetchSrcTransId)
            {
                queryBuilder += "LEFT JOIN " + this.TableName(EventEntity.Activity) + " ON " + this.Column(EventEntity.Activity, StandardAttributes.Id, true) + " = " + this.Column(IndexedDataEntity.Activity, StandardAttributes.Id, true);
            }

            // Address and NorthAmericaAddress are both matched against the same AddressId, each
            // under its own alias, so a table holding no row with that id yields NULLs for its
            // columns.
            queryBuilder += "LEFT JOIN " + this.TableName(BusinessEntity.NorthAmericaAddress) + " AS " + c_NAAddressPrefix + " ON " + this.Column(c_NAAddressPrefix, BusinessEntity.NorthAmericaAddress, StandardAttributes.Id) + " = " + this.Column(IndexedDataEntity.Activity, IndexedActivityAttributes.AddressId, true);
            // Joins the actor that owns the address through the address alias; it must follow the
            // address join whose alias its ON clause uses.
            queryBuilder += "LEFT JOIN " + this.TableName(IndexedDataEntity.Actor) + " AS " + c_AddressActorPrefix + " ON " + this.Column(c_AddressActorPrefix, IndexedDataEntity.Actor, StandardAttributes.Id) + " = " + this.Column(c_AddressPrefix, BusinessEntity.Address, AddressAttributes.ActorId);

            // TrimEnd removes any trailing semicolons, because this text is embedded in a larger
            // statement and followed by WHERE, ORDER BY or paging text.
            return queryBuilder.CommandText.TrimEnd(';');
        }

        /// <summary>
        /// Construit la requête pour synchroniser les filtres.
        /// </summary>
        /// <param name="criteria">Critère à utiliser pour l'exclusion des données les autres critères.</param>
        /// <param name="filters">Contient les filtres à utiliser pour la recherche.</param>
        /// <returns>La requête construite.</returns>
        public override QueryBuilder BuildQueryForSyncFilters(ICriteria criteria, FilterCollection filters)
        {
            // One set is shared by every AddFilterColumn call made for this query.
            HashSet<Enum> attributes = new HashSet<Enum>();

            QueryBuilder queryBuilder = this.Storage.CreateQueryBuilder();

            queryBuilder += "SELECT ";
            foreach (IFilter filter in filters)
            {
                // Date-range filters, multi-date-range filters and filters with no attribute add
                // no column.
                if (filter is DateRangeFilter || filter is MultiDateRangeFilter || filter.Attribute == null)
                {
                    continue;
                }

                // Editable multi-filters are skipped as well.
                if (filter is MultiFilter && ((MultiFilter)filter).IsEditable)
                {
                    continue;
                }

                this.AddFilterColumn(queryBuilder, filter, filter.Entity, filter.Attribute, attributes, filter.AsAlias, filter.TableAlias, false);
                // A multi-filter that allows an empty item and names an AttributeOnEmpty gets a
                // second column, aliased by AsAliasOnEmpty or, when that is null, by the filter's
                // own AsAlias; the final argument true marks this second call.
                if (filter is MultiFilter && ((MultiFilter)filter).AllowEmptyItem && ((MultiFilter)filter).AttributeOnEmpty != null)
                {
                    this.AddFilterColumn(queryBuilder, filter, filter.Entity, ((MultiFilter)filter).AttributeOnEmpty, attributes, ((MultiFilter)filter).AsAliasOnEmpty ?? filter.AsAlias, filter.TableAlias, true);
                }
            }

            // Filter columns come from the same joined table, limited by criteria when it is
            // non-empty; no ordering or paging is added.
            queryBuilder += "FROM " + this.BuildVirtualTableQuery();

            if (criteria != null && !criteria.IsEmpty)
            {
                queryBuilder += " WHERE ";
                queryBuilder += criteria.ToString(this);
            }

            return queryBuilder;
        }

        /// <summary>
        /// Construit la requête pour obtenir les identifiants au lieu d'une liste d'objet.
        /// </summary>
        /// <param name="entity">La référence de l'entité.</param>
        /// <param name="idAttributes">Les attributs supplémentaires utilisé pour identifier les données.</param>
        /// <param name="alias">L'alias de la table alternatif. Peut être null.</param>
        /// <param name="criteria">Le critère utilisé pour la recherche.</param>
        /// <param name="selectDistinct">Indique si le select doit être appliqué en mode distinct.</param>
        /// <returns>La requête construite.</returns>
        public override QueryBuilder BuildGetIdsQuery(Enum entity, Enum idAttributes, String alias = null, ICriteria criteria = null, Boolean selectDistinct = true)
        {
            QueryBuilder queryBuilder = this.Storage.CreateQueryBuilder();

            // The alias lets the id come from an aliased join such as client_actor; with
            // selectDistinct, true by default, a matter id repeated for each of its activities
            // appears once.
            queryBuilder += (selectDistinct ? "SELECT DISTINCT " : "SELECT ") + this.Column(alias, entity, idAttributes);
            queryBuilder += "FROM " + this.BuildVirtualTableQuery();

            if (criteria != null && !criteria.IsEmpty)
            {
                queryBuilder += " WHERE ";
                queryBuilder += criteria.ToString(this);
            }

            // Ids are returned in ascending order of the same column whether or not DISTINCT is
            // used.
            queryBuilder += " ORDER BY " + this.Column(alias, entity, idAttributes);

            return queryBuilder;
        }
    }
}
