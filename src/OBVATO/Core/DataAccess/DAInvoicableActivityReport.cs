/*
 * Builds SQL text for a report of invoicable activities, where each row is an activity with its
 * matter, info bureau, activity definition, the people involved, an invoicable amount and two
 * tax-group flags. BuildVirtualTableQuery supplies the joined row source after FROM, and the load,
 * count and attribute queries all use it. Because they share that source and render criteria the
 * same way, a count matches the rows a load would return. FeeMajorationPercentage is read while
 * the SQL text is built, so it must be set before the load query is built.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using OBVATO.Classes;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
	internal class DAInvoicableActivityReport : DataAccessCollector
	{
		/// <summary>
		/// Column prefix passed to the base class and to ConstructMappings, so both use the same
		/// attribute mapping.
		/// </summary>
		public const string c_Prefix = "iaactr";

		/// <summary>
		/// Alias for the classification item table. The LEFT JOIN in BuildVirtualTableQuery
		/// declares it, and AppendTaxGroup refers to it, so both must use this same name.
		/// </summary>
		public const string c_TaxGroupClassificationAlias = "tgc";
		
		public DAInvoicableActivityReport(DbStorage storage) : base(storage, c_Prefix, typeof(InvoicableActivityReportAttributes))
		{
			ConstructMappings(c_Prefix, typeof(InvoicableActivityReportAttributes));
		}

		/// <summary>
		/// Markup in percent applied to outlay amounts in AppendTotalTEC. Zero leaves outlays
		/// unchanged.
		/// </summary>
		public decimal FeeMajorationPercentage { get; set; }
		
		/// <summary>
		/// Selects one row per activity. The actor-name helpers write their own trailing separator,
		/// but the amount and tax-group helpers do not, so the separators between those columns are
		/// added here. sortDescriptor is read without a null check and must not be null. When it is
		/// empty, rows are ordered by TecDate ascending.
		/// </summary>
		public override QueryBuilder BuildLoadQuery(ICriteria criteria, SortDescriptor sortDescriptor, int offset = 0, int limit = 0)
		{
			QueryBuilder queryBuilder = Storage.CreateQueryBuilder();
			queryBuilder += "SELECT ";
			queryBuilder += Column(IndexedDataEntity.Activity, StandardAttributes.Id, true) + " AS " + Column(StandardAttributes.Id) + ", ";
			queryBuilder += Column(IndexedDataEntity.Activity, IndexedActivityAttributes.Description, true) + " AS " + Column(InvoicableActivityReportAttributes.Description) + ", ";
			queryBuilder += Column(IndexedDataEntity.Activity, IndexedActivityAttributes.StartTime, true) + " AS " + Column(InvoicableActivityReportAttributes.StartTime) + ", ";
			queryBuilder += Column(IndexedDataEntity.Activity, IndexedActivityAttributes.TecDate, true) + " AS " + Column(InvoicableActivityReportAttributes.TecDate) + ", ";
			AppendAssigneesActorNames(queryBuilder, InvoicableActivityReportAttributes.TecAssignee);
			AppendEmployeesActorNames(queryBuilder, InvoicableActivityReportAttributes.TecEmployee);
			queryBuilder += Column(IndexedDataEntity.Matter, IndexedMatterAttributes.Number, true) + " AS " + Column(InvoicableActivityReportAttributes.MatterNumber) + ", ";
			queryBuilder += Column(IndexedDataEntity.Matter, IndexedMatterAttributes.Description, true) + " AS " + Column(InvoicableActivityReportAttributes.MatterDescription) + ", ";
			queryBuilder += Column(BusinessEntity.InfoBureau, InfoBureauAttributes.Identifiant, true) + " AS " + Column(InvoicableActivityReportAttributes.InfoBureauIdentifiant) + ", ";
			queryBuilder += Column(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.Code, true) + " AS " + Column(InvoicableActivityReportAttributes.DefinitionCode) + ", ";
			queryBuilder += Column(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.Color, true) + " AS " + Column(InvoicableActivityReportAttributes.CodeColor) + ", ";
			queryBuilder += Column(IndexedDataEntity.Activity, IndexedActivityAttributes.State, true) + " AS " + Column(InvoicableActivityReportAttributes.State) + ", ";
			AppendInvoicableAmount(queryBuilder, InvoicableActivityReportAttributes.InvoicableAmount);
			queryBuilder += ", ";
			AppendTaxGroup(queryBuilder, true, InvoicableActivityReportAttributes.IsTPS);
			queryBuilder += ", ";
			AppendTaxGroup(queryBuilder, false, InvoicableActivityReportAttributes.IsTVQ);
			queryBuilder += "FROM ";
			queryBuilder += BuildVirtualTableQuery();
			if (criteria != null && !criteria.IsEmpty)
			{
				queryBuilder += " WHERE ";
				queryBuilder += criteria.ToString(this);
			}

			if (sortDescriptor.Count == 0)
			{
				queryBuilder += "ORDER BY " + Column(IndexedDataEntity.Activity, IndexedActivityAttributes.TecDate, true) + " ASC ";
			}
			else
			{
				AppendSortExpression(queryBuilder, null, sortDescriptor);
			}

			AppendOffsetLimit(queryBuilder, offset, limit, false);

			return queryBuilder;
		}

		/// <summary>
		/// Adds a correlated subquery that joins the names of the actors whose id is in the
		/// activity's assignee id array (PostgreSQL "= any"). string_agg separates the names with "
		/// ; " and yields NULL when no actor matches.
		/// </summary>
		private void AppendAssigneesActorNames(QueryBuilder queryBuilder, InvoicableActivityReportAttributes asAttribute)
		{
			queryBuilder += "(SELECT ";
			queryBuilder += "string_agg(" + Column(IndexedDataEntity.Actor, IndexedActorAttributes.Name, true);
			queryBuilder += ", ' ; '";
			queryBuilder += ") From " + TableName(IndexedDataEntity.Actor) + " WHERE " + Column(IndexedDataEntity.Actor, StandardAttributes.Id, true);
			queryBuilder += " = any ( " + Column(IndexedDataEntity.Activity, IndexedActivityAttributes.AssigneeActorIds, true) + ")";
			queryBuilder += ") AS " + Column(asAttribute);
			queryBuilder += ", ";
		}

		/// <summary>
		/// Adds a correlated subquery that joins the names of the distinct actors who have
		/// non-deleted time entries on the current activity, separated by " ; ". Deleted time rows
		/// are excluded, so an actor whose only entries are deleted is not listed.
		/// </summary>
		private void AppendEmployeesActorNames(QueryBuilder queryBuilder, InvoicableActivityReportAttributes asAttribute)
		{
			queryBuilder += "(SELECT ";
			queryBuilder += "string_agg(" + Column(IndexedDataEntity.Actor, IndexedActorAttributes.Name, true);
			queryBuilder += ", ' ; '";
			queryBuilder += ") FROM " + TableName(IndexedDataEntity.Actor) + " WHERE " + Column(IndexedDataEntity.Actor, StandardAttributes.Id, true);
			queryBuilder += " In ( SELECT Distinct " + Column(EventEntity.ActivityTime, ActivityTimeAttributes.ActorId, true);
			queryBuilder += " FROM " + TableName(EventEntity.ActivityTime);
			queryBuilder += " WHERE " + Column(EventEntity.ActivityTime, ActivityTimeAttributes.ActivityId, true) + " = " + Column(IndexedDataEntity.Activity, StandardAttributes.Id, true);
			queryBuilder += " AND " + Column(EventEntity.ActivityTime, TrackingAttributes.Deleted, true) + " = false )";
			queryBuilder += ") AS " + Column(asAttribute);
			queryBuilder += ", ";
		}

		/// <summary>
		/// Counts over the same joined source and criteria as BuildLoadQuery. Sorting and paging
		/// are left out because they do not change a count.
		/// </summary>
		public override QueryBuilder BuildCountQuery(ICriteria criteria)
		{
			QueryBuilder builder = Storage.CreateQueryBuilder();
			builder += "SELECT COUNT(*) FROM ";
			builder += BuildVirtualTableQuery();
			if (criteria != null && !criteria.IsEmpty)
			{
				builder += " WHERE ";
				builder += criteria.ToString(this);
			}

			return builder;
		}

		/// <summary>
		/// Builds a narrower projection with a fixed whitelist of Id, Description and State. Any
		/// other requested attribute is silently dropped rather than rejected. Filtering, the
		/// default TecDate ordering and paging are the same as in BuildLoadQuery.
		/// </summary>
		public override QueryBuilder BuildAttributeQuery(IEnumerable<Enum> attributes, ICriteria criteria, SortDescriptor sortDescriptor, int offset = 0, int limit = 0)
		{
			var queryBuilder = Storage.CreateQueryBuilder();
            queryBuilder += "SELECT ";
            var first = true;
            foreach(var c in attributes)
            {
                // Unsupported attributes are skipped before any separator is written, so the
                // separator only precedes a column that is actually emitted.
                if(!c.Equals(StandardAttributes.Id) && !c.Equals(InvoicableActivityReportAttributes.Description) && !c.Equals(InvoicableActivityReportAttributes.State))
                    continue;
                if(!first)
                {
                    queryBuilder += ", ";
                }
                else
                    first = false;
                if(c.Equals(StandardAttributes.Id))
                {
                    queryBuilder += Column(IndexedDataEntity.Activity, StandardAttributes.Id, true) + " AS " + Column(StandardAttributes.Id);
                }
                else
                    if(c.Equals(InvoicableActivityReportAttributes.Description))
                    {
                        queryBuilder += Column(IndexedDataEntity.Activity, IndexedActivityAttributes.Description, true) + " AS " + Column(InvoicableActivityReportAttributes.Description);
                    }
                    else
                        if(c.Equals(InvoicableActivityReportAttributes.State))
                        {
                            queryBuilder += Column(IndexedDataEntity.Activity, IndexedActivityAttributes.State, true) + " AS " + Column(InvoicableActivityReportAttributes.State);
                        }
            }

            queryBuilder += "FROM ";
			queryBuilder += BuildVirtualTableQuery();
			if (criteria != null && !criteria.IsEmpty)
			{
				queryBuilder += " WHERE ";
				queryBuilder += criteria.ToString(this);
			}

			if (sortDescriptor.Count == 0)
			{
				queryBuilder += "ORDER BY " + Column(IndexedDataEntity.Activity, IndexedActivityAttributes.TecDate, true) + " ASC ";
			}
			else
			{
				AppendSortExpression(queryBuilder, null, sortDescriptor);
			}

			AppendOffsetLimit(queryBuilder, offset, limit, false);

			return queryBuilder;
		}

		/// <summary>
		/// The three inner joins drop any activity without a matching matter, info bureau or
		/// activity definition. The LEFT JOIN to the tax-group classification keeps activities
		/// whose definition has no tax group. In that case the alias columns are NULL, and the tax
		/// flags evaluate to NULL rather than false.
		/// </summary>
		public override string BuildVirtualTableQuery()
		{
			var query = Storage.CreateQueryBuilder();
			query += TableName(IndexedDataEntity.Activity);
			query += "JOIN " + TableName(IndexedDataEntity.Matter) + " ON " + Column(IndexedDataEntity.Matter, StandardAttributes.Id, true)
			         + " = " + Column(IndexedDataEntity.Activity, IndexedActivityAttributes.MatterId, true);

			query += "JOIN " + TableName(BusinessEntity.InfoBureau) + " ON " + Column(BusinessEntity.InfoBureau, StandardAttributes.Id, true)
				+ " = " + Column(IndexedDataEntity.Matter, IndexedMatterAttributes.InfoBureauId, true);

			query += "JOIN " + TableName(EventEntity.ActivityDefinition) + " ON " + Column(EventEntity.ActivityDefinition, StandardAttributes.Id, true)
				+ " = " + Column(IndexedDataEntity.Activity, IndexedActivityAttributes.DefinitionId, true);
			query += " LEFT JOIN   " + Storage.TableName(ListEntity.ClassificationItem) + " AS " + c_TaxGroupClassificationAlias + " ON " +
			         Column(c_TaxGroupClassificationAlias, ListEntity.ClassificationItem, StandardAttributes.Id) + " = " +
			         Column(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.TaxGroupTypeId, true);

			// Strips trailing semicolons so the text can be embedded after FROM in another
			// statement.
			return query.CommandText.TrimEnd(';');
		}

		/// <summary>
		/// Emits a boolean expression over the joined classification's system id. With isTps true
		/// it checks for GSTTaxOnly or GSTPSTTaxes. With isTps false it checks for PSTTaxOnly or
		/// GSTPSTTaxes. A combined GST/PST group therefore sets both IsTPS and IsTVQ. The values go
		/// through FormatParam rather than being concatenated directly.
		/// </summary>
		private void AppendTaxGroup(QueryBuilder queryBuilder, bool isTps, Enum alias = null)
		{
			queryBuilder += "(" + Column(c_TaxGroupClassificationAlias, ListEntity.ClassificationItem, ClassificationItemAttributes.SystemId) + " = " + queryBuilder.FormatParam(isTps ? TaxGroupTypeId.GSTTaxOnly : TaxGroupTypeId.PSTTaxOnly, false) + " OR ";
			queryBuilder += Column(c_TaxGroupClassificationAlias, ListEntity.ClassificationItem, ClassificationItemAttributes.SystemId) + " = " + queryBuilder.FormatParam(TaxGroupTypeId.GSTPSTTaxes, false) + ")";
			if (alias != null)
			{
				queryBuilder += " AS " + Column(alias);
			}
		}

		/// <summary>
		/// For matters priced at flat rate or legal aid, non-outlay activities are worth 0, because
		/// their fees are not billed per activity. Outlays on such matters, and every activity on
		/// other matters, take the amount from AppendTotalTEC.
		/// </summary>
		private void AppendInvoicableAmount(QueryBuilder queryBuilder, Enum alias = null)
		{
			queryBuilder +=
				"(CASE WHEN (" + Column(IndexedDataEntity.Matter, IndexedMatterAttributes.PricingMode, true)
				+ " = " + queryBuilder.FormatParam(PricingModeIds.FlatRate, false) + " OR " +
				Column(IndexedDataEntity.Matter, IndexedMatterAttributes.PricingMode, true)
				+ " = " + queryBuilder.FormatParam(PricingModeIds.LegalAid, false) + ") AND NOT "
				+ Column(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.IsOutlay, true) + " THEN 0 ELSE ";
			AppendTotalTEC(queryBuilder);
			queryBuilder += " END)";
			if (alias != null)
			{
				queryBuilder += " AS " + Column(alias);
			}
		}

		/// <summary>
		/// Outlays take the Debours column and other activities take Honoraires. With
		/// FeeMajorationPercentage 15, the factor is 1 + 15/100 = 1.15, so a Debours of 100.00
		/// becomes round(1.15*100.00,2) = 115.00.
		/// </summary>
		private void AppendTotalTEC(QueryBuilder queryBuilder, Enum alias = null)
		{
			queryBuilder += "(CASE WHEN " + Column(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.IsOutlay, true) + " THEN ";
			if (FeeMajorationPercentage == 0)
			{
				queryBuilder += Column(IndexedDataEntity.Activity, IndexedActivityAttributes.Debours, true) + " ELSE ";
			}
			else
			{
				// The factor is written as a literal with InvariantCulture so the decimal point is
				// always "." (for example "1.125" for 12.5), whatever the current culture is.
				queryBuilder += "round(" + (1 + (FeeMajorationPercentage / 100)).ToString(CultureInfo.InvariantCulture) + "*" +
				                Column(IndexedDataEntity.Activity, IndexedActivityAttributes.Debours, true) + ",2) ELSE ";
			}
			queryBuilder += Column(IndexedDataEntity.Activity, IndexedActivityAttributes.Honoraires, true) + " END)";
			if (alias != null)
			{
				queryBuilder += " AS " + Column(alias);
			}
		}
	}
}
