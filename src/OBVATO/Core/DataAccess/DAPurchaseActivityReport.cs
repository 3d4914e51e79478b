/*
 * Builds the SQL for a purchase activity report: one row per indexed activity whose source is a
 * sub-ledger transaction tied to a supplier matter and a GL entry. Each row carries the activity's
 * assignee, matter, info bureau, activity definition, supplier actor and optional invoice
 * transaction. BuildVirtualTableQuery supplies the shared FROM clause for the load, count and
 * attribute queries. The load query adds a computed total column through AppendInvoicableAmount,
 * which nests AppendTotalTEC. Several tables are joined more than once, so the alias constants let
 * Column qualify each copy.
 */
using System;
using System.Collections.Generic;
using OBVATO.Classes;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Core.Filter;

namespace OBVATO.Core.DataAccess
{
	class DAPurchaseActivityReport : DataAccessCollector
	{
		public const string c_Prefix = "iaactr";

		public DAPurchaseActivityReport(DbStorage storage)
			: base(storage, c_Prefix, typeof(PurchaseActivityReportAttributes))
		{
			ConstructMappings(c_Prefix, typeof(PurchaseActivityReportAttributes));
		}

		/// <summary>
		/// These aliases also appear as literal text in BuildVirtualTableQuery ("AS supm", "AS
		/// supa", "AS invoicetrns", "AS tgc"), so a constant and its literal must be changed
		/// together or the qualified columns will not resolve.
		/// </summary>
		public const string c_InvoiceTransaction = "invoicetrns";
		public const string c_SupplierActor = "supa";
		public const string c_SupplierMatter = "supm";
		public const string c_TaxGroupClassificationAlias = "tgc";

		public override QueryBuilder BuildLoadQuery(ICriteria criteria, SortDescriptor sortDescriptor, int offset = 0, int limit = 0)
		{
			var queryBuilder = Storage.CreateQueryBuilder();

			queryBuilder += "SELECT ";
			queryBuilder += Column(IndexedDataEntity.Activity, StandardAttributes.Id) +" AS "+ Column(PurchaseActivityReportAttributes.ActivityId) + ", ";
			queryBuilder += Column(IndexedDataEntity.Activity, IndexedActivityAttributes.Description) + " AS " + Column(PurchaseActivityReportAttributes.ActivityDescription) + ", ";
			queryBuilder += Column(IndexedDataEntity.Activity, IndexedActivityAttributes.StartTime) + " AS " + Column(PurchaseActivityReportAttributes.ActivityStartDate) + ", ";
			queryBuilder += Column(IndexedDataEntity.Actor, StandardAttributes.Id) + " AS " + Column(PurchaseActivityReportAttributes.AssigneeActorId) + ", ";
			queryBuilder += Column(IndexedDataEntity.Actor, IndexedActorAttributes.Name) + " AS " + Column(PurchaseActivityReportAttributes.AssigneeActorName) + ", ";
			// InvoiceNumber reads the aliased copy joined through the activity's InvoiceId.
			// TransactionId and TransactionNumber read the unaliased copy joined through
			// SrcTransId, although both copies come from the same table.
			queryBuilder += Column(c_InvoiceTransaction, IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.Number) + " AS " + Column(PurchaseActivityReportAttributes.InvoiceNumber) + ", ";
			queryBuilder += Column(IndexedDataEntity.SubLedgerTransaction, StandardAttributes.Id) + " AS " + Column(PurchaseActivityReportAttributes.TransactionId) + ", ";
			queryBuilder += Column(IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.Number) + " AS " + Column(PurchaseActivityReportAttributes.TransactionNumber) + ", ";
			queryBuilder += Column(LedgerEntity.GLTransaction, GLTransactionAttributes.Number) + " AS " + Column(PurchaseActivityReportAttributes.TransactionGL) + ", ";
			queryBuilder += Column(IndexedDataEntity.Matter, StandardAttributes.Id) + " AS " + Column(PurchaseActivityReportAttributes.MatterId) + ", ";
			queryBuilder += Column(IndexedDataEntity.Matter, IndexedMatterAttributes.Number) + " AS " + Column(PurchaseActivityReportAttributes.MatterNumber) + ", ";
			queryBuilder += Column(BusinessEntity.InfoBureau, StandardAttributes.Id) + " AS " + Column(PurchaseActivityReportAttributes.InfoBureauId) + ", ";
			queryBuilder += Column(BusinessEntity.InfoBureau, InfoBureauAttributes.Identifiant) + " AS " + Column(PurchaseActivityReportAttributes.InfoBureauIdentifiant) + ", ";
			queryBuilder += Column(EventEntity.ActivityDefinition, StandardAttributes.Id) + " AS " + Column(PurchaseActivityReportAttributes.DefinitionId) + ", ";
			queryBuilder += Column(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.Code) + " AS " + Column(PurchaseActivityReportAttributes.DefinitionCode) + ", ";
			queryBuilder += Column(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.Color) + " AS " + Column(PurchaseActivityReportAttributes.DefinitionColor) + ", ";
			// Supplier columns come from the aliased actor copy, reached through the supplier
			// matter's client actor. The unaliased actor copy holds the assignee.
			queryBuilder += Column(c_SupplierActor, IndexedDataEntity.Actor, StandardAttributes.Id) + " AS " + Column(PurchaseActivityReportAttributes.SupplierActorId) + ", ";
			queryBuilder += Column(c_SupplierActor, IndexedDataEntity.Actor, IndexedActorAttributes.Name) + " AS " + Column(PurchaseActivityReportAttributes.SupplierActorName) + ", ";
			// The computed total is the last select item, so no comma follows it before FROM;
			// AppendInvoicableAmount writes its own AS alias.
			AppendInvoicableAmount(queryBuilder, PurchaseActivityReportAttributes.ActivityTotal);
			queryBuilder += "FROM ";
			queryBuilder += BuildVirtualTableQuery();

			if (criteria != null && !criteria.IsEmpty)
			{
				queryBuilder += " WHERE ";
				queryBuilder += criteria.ToString(this);
			}

			// With no sort requested, rows come newest first by activity id, descending.
			if (sortDescriptor.Count == 0)
			{
				queryBuilder += "ORDER BY " + Column(IndexedDataEntity.Activity, StandardAttributes.Id) + " DESC ";
			}
			else
			{
				AppendSortExpression(queryBuilder, null, sortDescriptor);
			}

			AppendOffsetLimit(queryBuilder, offset, limit, false);

			return queryBuilder;
		}

		/// <summary>
		/// Shares the virtual table and criteria with the load query, so the count equals that
		/// query's row count before offset and limit.
		/// </summary>
		public override QueryBuilder BuildCountQuery(ICriteria criteria)
		{
			var queryBuilder = Storage.CreateQueryBuilder();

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
		/// Only the Id attribute writes a column, taken from the activity's id.
		/// </summary>
		public override QueryBuilder BuildAttributeQuery(IEnumerable<Enum> attributes, ICriteria criteria, SortDescriptor sortDescriptor, int offset = 0, int limit = 0)
		{
			var queryBuilder = Storage.CreateQueryBuilder();

			queryBuilder += "SELECT ";

			var first = true;
			foreach (var attribute in attributes)
			{
				if (!first)
				{
					queryBuilder += ", ";
				}
				else
				{
					first = false;
				}

				if (attribute.Equals(StandardAttributes.Id))
				{
					queryBuilder += Column(IndexedDataEntity.Activity, StandardAttributes.Id) + " AS " + Column(StandardAttributes.Id);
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
				queryBuilder += "ORDER BY " + Column(IndexedDataEntity.Activity, StandardAttributes.Id) + " DESC ";
			}
			else
			{
				AppendSortExpression(queryBuilder, null, sortDescriptor);
			}

			AppendOffsetLimit(queryBuilder, offset, limit, false);

			return queryBuilder;
		}

		/// <summary>
		/// Inner joins drop any activity lacking a matter, info bureau, definition, source
		/// transaction, supplier matter or supplier actor. They also drop one lacking a GL entry
		/// whose referenced object is the source transaction and whose class id is that of
		/// SupplierTransaction. A source transaction with two such GL entries yields two rows for
		/// the activity.
		/// </summary>
		public override string BuildVirtualTableQuery()
		{
			var queryBuilder = Storage.CreateQueryBuilder();

			queryBuilder += TableName(IndexedDataEntity.Activity);
			queryBuilder += "JOIN " + TableName(EventEntity.Activity) + " ON " + Column(EventEntity.Activity, StandardAttributes.Id) + " = " + Column(IndexedDataEntity.Activity, StandardAttributes.Id);
			// The assignee is matched only against the element at subscript 1 of the assignee id
			// array. Because it is a LEFT JOIN, an activity with no match keeps its row, with NULL
			// assignee columns.
			queryBuilder += "LEFT JOIN " + TableName(IndexedDataEntity.Actor) + " ON " + Column(IndexedDataEntity.Actor, StandardAttributes.Id) + " = " + Column(IndexedDataEntity.Activity, IndexedActivityAttributes.AssigneeActorIds) + "[1]";
			queryBuilder += "JOIN " + TableName(IndexedDataEntity.Matter) + " ON " + Column(IndexedDataEntity.Matter, StandardAttributes.Id) + " = " + Column(IndexedDataEntity.Activity, IndexedActivityAttributes.MatterId);
			queryBuilder += "JOIN " + TableName(BusinessEntity.InfoBureau) + " ON " + Column(BusinessEntity.InfoBureau, StandardAttributes.Id) + " = " + Column(IndexedDataEntity.Matter, IndexedMatterAttributes.InfoBureauId);
			queryBuilder += "JOIN " + TableName(EventEntity.ActivityDefinition) + " ON " + Column(EventEntity.ActivityDefinition, StandardAttributes.Id) + " = " + Column(IndexedDataEntity.Activity, IndexedActivityAttributes.DefinitionId);
			// The source transaction is reached through the event activity's SrcTransId, so the
			// event activity join above must come first.
			queryBuilder += "JOIN " + TableName(IndexedDataEntity.SubLedgerTransaction) + " ON " + Column(IndexedDataEntity.SubLedgerTransaction, StandardAttributes.Id) + " = " + Column(EventEntity.Activity, ActivityAttributes.SrcTransId);
			// Identification de la fiche client du fournisseur
			queryBuilder += "JOIN " + TableName(IndexedDataEntity.Matter) + " AS supm ON " + Column(IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.MatterId) + " = " + Column(c_SupplierMatter, IndexedDataEntity.Matter, StandardAttributes.Id);
			// Identification de l'acteur du fournisseur
			queryBuilder += "JOIN " + TableName(IndexedDataEntity.Actor) + " AS supa ON " + Column(c_SupplierActor, IndexedDataEntity.Actor, StandardAttributes.Id) + " = " + Column(c_SupplierMatter, IndexedDataEntity.Matter, IndexedMatterAttributes.ClientActorId);
			// Identification de l'ecriture dans le GL de la transaction fournisseur
			queryBuilder += "JOIN " + TableName(LedgerEntity.GLTransaction) + " ON " + Column(LedgerEntity.GLTransaction, GLTransactionAttributes.RefObjectId) + " = " + Column(IndexedDataEntity.SubLedgerTransaction, StandardAttributes.Id) + " AND " + Column(LedgerEntity.GLTransaction, GLTransactionAttributes.RefObjectClassId) + " = " + queryBuilder.FormatParam(ClassIds.Get(typeof(SupplierTransaction)));
			// A LEFT JOIN, so activities with no InvoiceId, or one that matches no transaction,
			// keep their row with a NULL InvoiceNumber.
			queryBuilder += "LEFT JOIN " + TableName(IndexedDataEntity.SubLedgerTransaction) + " AS invoicetrns ON " + Column(c_InvoiceTransaction, IndexedDataEntity.SubLedgerTransaction, StandardAttributes.Id) + " = " + Column(EventEntity.Activity, ActivityAttributes.InvoiceId);
			// A LEFT JOIN on the definition's tax group type. No select list in this class reads
			// from it.
			queryBuilder += " LEFT JOIN   " + Storage.TableName(ListEntity.ClassificationItem) + " AS tgc ON " + Column(c_TaxGroupClassificationAlias, ListEntity.ClassificationItem, StandardAttributes.Id) + " = " + Column(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.TaxGroupTypeId);

			// Trailing semicolons are removed so the clause can be embedded after FROM.
			return queryBuilder.CommandText.TrimEnd(new char[] { ';' });
		}
		/// <summary>
		/// Yields 0 for a non-outlay activity on a flat-rate or legal-aid matter, and
		/// AppendTotalTEC's value otherwise. For example, a flat-rate matter with a fee activity
		/// gives 0, a flat-rate matter with an outlay gives Debours, and any other pricing mode
		/// with a fee activity gives Honoraires.
		/// </summary>
		private void AppendInvoicableAmount(QueryBuilder queryBuilder, Enum alias = null)
		{
			queryBuilder += "(CASE WHEN (" + Column(IndexedDataEntity.Matter, IndexedMatterAttributes.PricingMode) + " = " + queryBuilder.FormatParam(PricingModeIds.FlatRate) + " OR ";
			queryBuilder += Column(IndexedDataEntity.Matter, IndexedMatterAttributes.PricingMode) + " = " + queryBuilder.FormatParam(PricingModeIds.LegalAid) + ") AND NOT ";
			queryBuilder += Column(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.IsOutlay) + " THEN 0 ELSE ";
			AppendTotalTEC(queryBuilder);
			queryBuilder += " END)";

			if (alias != null)
			{
				queryBuilder += " AS " + Column(alias);
			}
		}
		/// <summary>
		/// Picks Debours when the definition is an outlay and Honoraires otherwise. It is called
		/// here without an alias, so it only writes the bare CASE nested in
		/// AppendInvoicableAmount's ELSE branch.
		/// </summary>
		private void AppendTotalTEC(QueryBuilder queryBuilder, Enum alias = null)
		{
			queryBuilder += "(CASE WHEN " + Column(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.IsOutlay) + " THEN ";
			queryBuilder += Column(IndexedDataEntity.Activity, IndexedActivityAttributes.Debours) + " ELSE ";
			queryBuilder += Column(IndexedDataEntity.Activity, IndexedActivityAttributes.Honoraires) + " END)";

			if (alias != null)
			{
				queryBuilder += " AS " + Column(alias);
			}
		}
	}
}
