/*
 * Builds the SQL text for a report that lists each invoice trust withdrawal row together with its
 * invoice transaction, matter, client, responsible actors, withdrawal transaction and info bureau.
 * BuildVirtualTableQuery produces the joined source. The load, count and attribute queries each
 * start from Storage.CreateQueryBuilder, append a select list, then that source, then any
 * criteria. The load and attribute queries go on to add ordering and offset/limit, while the count
 * query stops after the criteria. Result column names come from
 * InvoiceTrustWithdrawalReportAttributes, so the load and attribute queries give the same data the
 * same column names.
 */
using System;
using System.Collections.Generic;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Report: Trust refund applied to client bills.
    /// </summary>
    /// <seealso cref="OBVATO.Core.DataAccess.DataAccessCollector" />
    internal class DAInvoiceTrustWithdrawalReport : DataAccessCollector
    {
        /// <summary>
        /// Hides the base collector's c_Prefix with this report's own value, which the constructor
        /// hands both to the base and to ConstructMappings.
        /// </summary>
        public new const string c_Prefix = "pfr";
        /// <summary>
        /// Table aliases let BuildVirtualTableQuery join Actor twice (client actor and
        /// matter-responsible actor) and SubLedgerTransaction twice (invoice and withdrawal).
        /// Columns of these aliased copies are read with the Column overload that takes the alias
        /// first.
        /// </summary>
        public const string c_ClientActorAlias = "client_actor";
        public const string c_ERDActorAlias = "erd_actor";
        public const string c_WithdrawalAlias = "withdrawal";

        /// <summary>
        /// The same prefix and report attribute type go both to the base constructor and to
        /// ConstructMappings.
        /// </summary>
        public DAInvoiceTrustWithdrawalReport(DbStorage storage) : base(storage, c_Prefix, typeof(InvoiceTrustWithdrawalReportAttributes))
        {
            ConstructMappings(c_Prefix, typeof(InvoiceTrustWithdrawalReportAttributes));
        }

        /// <summary>
        /// Full-row query that selects every report column, filters by criteria, then sorts and
        /// pages. sortDescriptor is dereferenced without a null check, so callers must pass an
        /// instance, which may be empty to get the default order.
        /// </summary>
        public override QueryBuilder BuildLoadQuery(ICriteria criteria, SortDescriptor sortDescriptor, int offset = 0, int limit = 0)
        {
            var qb = Storage.CreateQueryBuilder();
            qb += "SELECT ";
            // Each column is written as "source column AS report column". The Id keeps the
            // standard Id name rather than a report-specific one.
            qb += Column(LedgerEntity.InvoiceTrustWithdrawal, StandardAttributes.Id, true) + " AS " + Column(StandardAttributes.Id) + ", ";
            qb += Column(LedgerEntity.InvoiceTrustWithdrawal, TrackingAttributes.ModifiedOn, true) + " AS " + Column(InvoiceTrustWithdrawalReportAttributes.ModifiedOn) + ", ";
            qb += Column(LedgerEntity.InvoiceTrustWithdrawal, InvoiceTrustWithdrawalAttributes.InvoiceId, true) + " AS " + Column(InvoiceTrustWithdrawalReportAttributes.InvoiceId) + ", ";
            qb += Column(LedgerEntity.InvoiceTrustWithdrawal, InvoiceTrustWithdrawalAttributes.WithdrawalId, true) + " AS " + Column(InvoiceTrustWithdrawalReportAttributes.WithdrawalId) + ", ";
            qb += Column(LedgerEntity.InvoiceTrustWithdrawal, InvoiceTrustWithdrawalAttributes.Amount, true) + " AS " + Column(InvoiceTrustWithdrawalReportAttributes.Amount) + ", ";
            qb += Column(LedgerEntity.InvoiceTrustWithdrawal, InvoiceTrustWithdrawalAttributes.IsActive, true) + " AS " + Column(InvoiceTrustWithdrawalReportAttributes.IsActive) + ", ";
            // These three read the unaliased SubLedgerTransaction copy, which is joined on
            // InvoiceId and is therefore the invoice. InvoiceAmount is taken from its Billing
            // column.
            qb += Column(IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.Date, true) + " AS " + Column(InvoiceTrustWithdrawalReportAttributes.InvoiceDate) + ", ";
            qb += Column(IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.Number, true) + " AS " + Column(InvoiceTrustWithdrawalReportAttributes.InvoiceNumber) + ", ";
            qb += Column(IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.Billing, true) + " AS " + Column(InvoiceTrustWithdrawalReportAttributes.InvoiceAmount) + ", ";
            // Reads the second SubLedgerTransaction copy, aliased by c_WithdrawalAlias and joined
            // on WithdrawalId, rather than the invoice copy used just above.
            qb += Column(c_WithdrawalAlias, IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.Number) + " AS " + Column(InvoiceTrustWithdrawalReportAttributes.WithdrawalNumber) + ", ";
            qb += Column(IndexedDataEntity.Matter, StandardAttributes.Id, true) + " AS " + Column(InvoiceTrustWithdrawalReportAttributes.MatterId) + ", ";
            qb += Column(IndexedDataEntity.Matter, IndexedMatterAttributes.Number, true) + " AS " + Column(InvoiceTrustWithdrawalReportAttributes.MatterNumber) + ", ";
            qb += Column(IndexedDataEntity.Matter, IndexedMatterAttributes.Type, true) + " AS " + Column(InvoiceTrustWithdrawalReportAttributes.MatterType) + ", ";
            // The ERD actor id is the matter's ResponsibleId, the same key the c_ERDActorAlias
            // join uses to fetch the name selected two lines below.
            qb += Column(IndexedDataEntity.Matter, IndexedMatterAttributes.ResponsibleId, true) + " AS " + Column(InvoiceTrustWithdrawalReportAttributes.ERDActorId) + ", ";
            qb += Column(c_ERDActorAlias, IndexedDataEntity.Actor, IndexedActorAttributes.Name) + " AS " + Column(InvoiceTrustWithdrawalReportAttributes.ERDActorName) + ", ";
            qb += Column(IndexedDataEntity.Matter, IndexedMatterAttributes.PricingMode, true) + " AS " + Column(InvoiceTrustWithdrawalReportAttributes.PricingMode) + ", ";
            qb += Column(IndexedDataEntity.Matter, IndexedMatterAttributes.Description, true) + " AS " + Column(InvoiceTrustWithdrawalReportAttributes.Description) + ", ";
            // The client name comes from the Actor copy joined directly on the matter's
            // ClientActorId, not through the Client table.
            qb += Column(c_ClientActorAlias, IndexedDataEntity.Actor, IndexedActorAttributes.Name) + " AS " + Column(InvoiceTrustWithdrawalReportAttributes.Client) + ", ";
            // Read from the Client row, which is joined on Client.ActorId = Matter.ClientActorId.
            qb += Column(IndexedDataEntity.Client, IndexedClientAttributes.ResponsibleActorId, true) + " AS " + Column(InvoiceTrustWithdrawalReportAttributes.ERCActorId) + ", ";
            qb += Column(BusinessEntity.InfoBureau, StandardAttributes.Id, true) + " AS " + Column(InvoiceTrustWithdrawalReportAttributes.InfoBureauId) + ", ";
            // The last column carries no trailing comma because FROM follows directly.
            qb += Column(BusinessEntity.InfoBureau, InfoBureauAttributes.Identifiant, true) + " AS " + Column(InvoiceTrustWithdrawalReportAttributes.InfoBureauIdentifiant);
            
            qb += " FROM ";
            qb += BuildVirtualTableQuery();
            // Criteria are appended only when present and non-empty. AppendWhereOrAnd supplies the
            // joining keyword, and the criteria are rendered with this collector passed in.
            if ((criteria != null) && (!criteria.IsEmpty))
            {
                qb.AppendWhereOrAnd();
                qb += criteria.ToString(this);
            }
            // With no sort entries, rows come back ordered by the withdrawal link Id ascending.
            // Otherwise the descriptor's own expression is used instead.
            if (sortDescriptor.Count == 0)
            {
                qb += "ORDER BY " + Column(LedgerEntity.InvoiceTrustWithdrawal, StandardAttributes.Id, true) + " ASC ";
            }
            else
            {
                AppendSortExpression(qb, null, sortDescriptor);
            }
            // Offset and limit both default to 0. How those values and the final flag are turned
            // into SQL is left entirely to AppendOffsetLimit.
            AppendOffsetLimit(qb, offset, limit, false);
            return qb;
        }

        /// <summary>
        /// Counts rows over the same joined source and under the same criteria as BuildLoadQuery,
        /// so it agrees with an unpaged load. It has no ORDER BY or paging because its result is a
        /// single value.
        /// </summary>
        public override QueryBuilder BuildCountQuery(ICriteria criteria)
        {
            var qb = Storage.CreateQueryBuilder();
            qb += "SELECT COUNT(*) ";
            qb += " FROM ";
            qb += BuildVirtualTableQuery();
            if ((criteria != null) && (!criteria.IsEmpty))
            {
                qb.AppendWhereOrAnd();
                qb += criteria.ToString(this);
            }
            return qb;
        }

        /// <summary>
        /// Builds a narrower select holding only the requested attributes, in the order the caller
        /// gives them. The source, criteria, sorting and paging are the same as in BuildLoadQuery,
        /// except for the default order.
        /// </summary>
        public override QueryBuilder BuildAttributeQuery(IEnumerable<Enum> attributes, ICriteria criteria, SortDescriptor sortDescriptor, int offset = 0, int limit = 0)
        {
            var qb = Storage.CreateQueryBuilder();
            qb += "SELECT ";
            // The first column gets no leading separator and each later one is preceded by ", ".
            // For example, attributes [Id, Amount] yield "…Id AS Id, …Amount AS Amount".
            bool isFirstColumn = true;
            foreach (var att in attributes)
            {
                if (!isFirstColumn)
                {
                    qb += ", ";
                }
                else
                {
                    isFirstColumn = false;
                }
                // Each branch maps one report attribute to the same source column and result name
                // that BuildLoadQuery uses for it.
                if (att.Equals(StandardAttributes.Id))
                {
                    qb += Column(LedgerEntity.InvoiceTrustWithdrawal, StandardAttributes.Id, true) + " AS " + Column(StandardAttributes.Id);
                }
                else if (att.Equals(InvoiceTrustWithdrawalReportAttributes.ModifiedOn))
                {
                    qb += Column(LedgerEntity.InvoiceTrustWithdrawal, TrackingAttributes.ModifiedOn, true) + " AS " + Column(InvoiceTrustWithdrawalReportAttributes.ModifiedOn);
                }
                else if (att.Equals(InvoiceTrustWithdrawalReportAttributes.InvoiceId))
                {
                    qb += Column(LedgerEntity.InvoiceTrustWithdrawal, InvoiceTrustWithdrawalAttributes.InvoiceId, true) + " AS " + Column(InvoiceTrustWithdrawalReportAttributes.InvoiceId);
                }
                else if (att.Equals(InvoiceTrustWithdrawalReportAttributes.WithdrawalId))
                {
                    qb += Column(LedgerEntity.InvoiceTrustWithdrawal, InvoiceTrustWithdrawalAttributes.WithdrawalId, true) + " AS " + Column(InvoiceTrustWithdrawalReportAttributes.WithdrawalId);
                }
                else if (att.Equals(InvoiceTrustWithdrawalReportAttributes.Amount))
                {
                    qb += Column(LedgerEntity.InvoiceTrustWithdrawal, InvoiceTrustWithdrawalAttributes.Amount, true) + " AS " + Column(InvoiceTrustWithdrawalReportAttributes.Amount);
                }
                else if (att.Equals(InvoiceTrustWithdrawalReportAttributes.IsActive))
                {
                    qb += Column(LedgerEntity.InvoiceTrustWithdrawal, InvoiceTrustWithdrawalAttributes.IsActive, true) + " AS " + Column(InvoiceTrustWithdrawalReportAttributes.IsActive);
                }
                else if (att.Equals(InvoiceTrustWithdrawalReportAttributes.InvoiceDate))
                {
                    qb += Column(IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.Date, true) + " AS " + Column(InvoiceTrustWithdrawalReportAttributes.InvoiceDate);
                }
                else if (att.Equals(InvoiceTrustWithdrawalReportAttributes.InvoiceNumber))
                {
                    qb += Column(IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.Number, true) + " AS " + Column(InvoiceTrustWithdrawalReportAttributes.InvoiceNumber);
                }
                else if (att.Equals(InvoiceTrustWithdrawalReportAttributes.InvoiceAmount))
                {
                    qb += Column(IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.Billing, true) + " AS " + Column(InvoiceTrustWithdrawalReportAttributes.InvoiceAmount);
                }
                else if (att.Equals(InvoiceTrustWithdrawalReportAttributes.WithdrawalNumber))
                {
                    // As in the load query, this reads the c_WithdrawalAlias copy of
                    // SubLedgerTransaction and not the invoice copy.
                    qb += Column(c_WithdrawalAlias, IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.Number) + " AS " + Column(InvoiceTrustWithdrawalReportAttributes.WithdrawalNumber);
                }
                else if (att.Equals(InvoiceTrustWithdrawalReportAttributes.MatterId))
                {
                    qb += Column(IndexedDataEntity.Matter, StandardAttributes.Id, true) + " AS " + Column(InvoiceTrustWithdrawalReportAttributes.MatterId);
                }
                else if (att.Equals(InvoiceTrustWithdrawalReportAttributes.MatterNumber))
                {
                    qb += Column(IndexedDataEntity.Matter, IndexedMatterAttributes.Number, true) + " AS " + Column(InvoiceTrustWithdrawalReportAttributes.MatterNumber);
                }
                else if (att.Equals(InvoiceTrustWithdrawalReportAttributes.MatterType))
                {
                    qb += Column(IndexedDataEntity.Matter, IndexedMatterAttributes.Type, true) + " AS " + Column(InvoiceTrustWithdrawalReportAttributes.MatterType);
                }
                else if (att.Equals(InvoiceTrustWithdrawalReportAttributes.ERDActorId))
                {
                    qb += Column(IndexedDataEntity.Matter, IndexedMatterAttributes.ResponsibleId, true) + " AS " + Column(InvoiceTrustWithdrawalReportAttributes.ERDActorId);
                }
                else if (att.Equals(InvoiceTrustWithdrawalReportAttributes.ERCActorId))
                {
                    qb += Column(IndexedDataEntity.Client, IndexedClientAttributes.ResponsibleActorId, true) + " AS " + Column(InvoiceTrustWithdrawalReportAttributes.ERCActorId);
                }
                else if (att.Equals(InvoiceTrustWithdrawalReportAttributes.ERDActorName))
                {
                    qb += Column(c_ERDActorAlias, IndexedDataEntity.Actor, IndexedActorAttributes.Name) + " AS " + Column(InvoiceTrustWithdrawalReportAttributes.ERDActorName);
                }
                else if (att.Equals(InvoiceTrustWithdrawalReportAttributes.PricingMode))
                {
                    qb += Column(IndexedDataEntity.Matter, IndexedMatterAttributes.PricingMode, true) + " AS " + Column(InvoiceTrustWithdrawalReportAttributes.PricingMode);
                }
                else if (att.Equals(InvoiceTrustWithdrawalReportAttributes.Description))
                {
                    qb += Column(IndexedDataEntity.Matter, IndexedMatterAttributes.Description, true) + " AS " + Column(InvoiceTrustWithdrawalReportAttributes.Description);
                }
                else if (att.Equals(InvoiceTrustWithdrawalReportAttributes.Client))
                {
                    // Reads the client actor copy joined on Matter.ClientActorId.
                    qb += Column(c_ClientActorAlias, IndexedDataEntity.Actor, IndexedActorAttributes.Name) + " AS " + Column(InvoiceTrustWithdrawalReportAttributes.Client);
                }
                else if (att.Equals(InvoiceTrustWithdrawalReportAttributes.InfoBureauId))
                {
                    qb += Column(BusinessEntity.InfoBureau, StandardAttributes.Id, true) + " AS " + Column(InvoiceTrustWithdrawalReportAttributes.InfoBureauId);
                }
                else if (att.Equals(InvoiceTrustWithdrawalReportAttributes.InfoBureauIdentifiant))
                {
                    qb += Column(BusinessEntity.InfoBureau, InfoBureauAttributes.Identifiant, true) + " AS " + Column(InvoiceTrustWithdrawalReportAttributes.InfoBureauIdentifiant);
                }
            }
            
            // The same joined source and criteria handling as BuildLoadQuery.
            qb += " FROM ";
            qb += BuildVirtualTableQuery();
            if ((criteria != null) && (!criteria.IsEmpty))
            {
                qb.AppendWhereOrAnd();
                qb += criteria.ToString(this);
            }
            // The default order here is InvoiceId ascending, unlike BuildLoadQuery's link Id, so
            // rows for one invoice sit next to each other.
            if (sortDescriptor.Count == 0)
            {
                qb += "ORDER BY " + Column(LedgerEntity.InvoiceTrustWithdrawal, InvoiceTrustWithdrawalAttributes.InvoiceId, true) + " ASC ";
            }
            else
            {
                AppendSortExpression(qb, null, sortDescriptor);
            }
            AppendOffsetLimit(qb, offset, limit, false);
            return qb;
        }

        /// <summary>
        /// Returns the joined source as a plain string, so each query builder can place it after "
        /// FROM " and then append its own WHERE, ORDER BY and paging.
        /// </summary>
        public override string BuildVirtualTableQuery()
        {
            var qb = Storage.CreateQueryBuilder();

            // Starting from the withdrawal link table, the invoice transaction, matter, client,
            // client actor, responsible actor and withdrawal transaction are LEFT JOINed, so a
            // missing link only leaves null columns. The info bureau, however, is an inner JOIN on
            // the matter's InfoBureauId. Any row without a matching bureau is therefore dropped
            // from both the load and the count. That includes rows whose invoice or matter is
            // absent, since their InfoBureauId is null and null never equals an Id in SQL.
            qb += TableName(LedgerEntity.InvoiceTrustWithdrawal)
            + " LEFT JOIN "
            + TableName(IndexedDataEntity.SubLedgerTransaction)
            + " ON "
            + Column(IndexedDataEntity.SubLedgerTransaction, StandardAttributes.Id, true)
            + " = "
            + Column(LedgerEntity.InvoiceTrustWithdrawal, InvoiceTrustWithdrawalAttributes.InvoiceId, true)

            + " LEFT JOIN "
            + TableName(IndexedDataEntity.Matter)
            + " ON "
            + Column(IndexedDataEntity.Matter, StandardAttributes.Id, true)
            + " = "
            + Column(IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.MatterId, true)

            + " LEFT JOIN "
            + TableName(IndexedDataEntity.Client)
            + " ON "
            + Column(IndexedDataEntity.Client, IndexedClientAttributes.ActorId, true)
            + " = "
            + Column(IndexedDataEntity.Matter, IndexedMatterAttributes.ClientActorId, true)

            + " LEFT JOIN "
            + TableName(IndexedDataEntity.Actor)
            + " AS "
            + c_ClientActorAlias
            + " ON "
            + Column(IndexedDataEntity.Matter, IndexedMatterAttributes.ClientActorId, true)
            + " = "
            + Column(c_ClientActorAlias, IndexedDataEntity.Actor, StandardAttributes.Id)

            + " LEFT JOIN "
            + TableName(IndexedDataEntity.Actor)
            + " AS "
            + c_ERDActorAlias
            + " ON "
            + Column(IndexedDataEntity.Matter, IndexedMatterAttributes.ResponsibleId, true)
            + " = "
            + Column(c_ERDActorAlias, IndexedDataEntity.Actor, StandardAttributes.Id)

             + " LEFT JOIN "
            + TableName(IndexedDataEntity.SubLedgerTransaction)
            + " AS "
            + c_WithdrawalAlias
            + " ON "
            + Column(c_WithdrawalAlias, IndexedDataEntity.SubLedgerTransaction, StandardAttributes.Id)
            + " = "
            + Column(LedgerEntity.InvoiceTrustWithdrawal, InvoiceTrustWithdrawalAttributes.WithdrawalId, true)

            + " JOIN "
            + TableName(BusinessEntity.InfoBureau)
            + " ON "
            + Column(BusinessEntity.InfoBureau, StandardAttributes.Id, true)
            + " = "
            + Column(IndexedDataEntity.Matter, IndexedMatterAttributes.InfoBureauId, true);
            
            // TrimEnd strips every trailing ';', not just one. A terminator left here would end
            // the statement before the WHERE, ORDER BY and paging that callers append.
            return qb.CommandText.TrimEnd(';'); // Remove semicolon, if any.
        }
    }
}
