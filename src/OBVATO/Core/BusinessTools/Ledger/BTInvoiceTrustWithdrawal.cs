using System;
using System.Collections.Generic;
using System.Linq;

using OBVATO.Core.DataObjects;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Filter;
using OBVATO.Utilities;

namespace OBVATO.Core.BusinessTools.Ledger
{
    /// <summary>
    /// this class provides utilities to work with <see cref="InvoiceTrustWithdrawal"/>
    /// </summary>
    public static class BTInvoiceTrustWithdrawal
    {
        /// <summary>
        /// Retrieve the Invoice Trust Withdrawal Report
        /// </summary>
        /// <param name="context">Provides the <see cref="Context"/> under which the data shall be loaded</param>
        /// <param name="sortDescriptor">Provides the optional sort description</param>
        /// <param name="searchWords">Provides the optional filter with search words</param>
        /// <param name="filters">Provides the optional filter</param>
        /// <param name="additionalCriteria">Provider optional criteria</param>
        /// <param name="attributes">Provides the optional attributes to retrieve</param>
        /// <param name="limit">Provides an optional limit</param>
        /// <param name="offset">Provides an optional offset</param>
        /// <returns>Returns null or a <see cref="InvoiceTrustWithdrawalReport"/></returns>
        public static InvoiceTrustWithdrawalReport GetInvoiceTrustWithdrawalReport(
            Context context,
            SortDescriptor sortDescriptor = null,
            string[] searchWords = null,
            FilterCollection filters = null,
            ICriteria additionalCriteria = null,
            Enum[] attributes = null,
            int limit = 0, int offset = 0)
        {
            InvoiceTrustWithdrawalReport result = new InvoiceTrustWithdrawalReport(context);

            ICriteria cr = BuildInvoiceTrustWithdrawalReportCriteria(context, searchWords, filters, additionalCriteria);

            // The sort descriptor is set before the query or load runs.
            result.SortDescriptor = sortDescriptor;

            Status st = Status.Success;

            // Passing attributes switches from a full Load to a Query of just those attributes;
            // both use the same criteria, offset and limit.
            if (attributes != null)
            {
                // query

                st = result.Query(attributes, cr, offset, limit);
            }
            else
            {
                // load

                st = result.Load(cr, offset, limit);
            }

            // Any status other than Success discards the partly loaded report, so callers get null
            // and never a half-filled result.
            if (st != Status.Success)
            {
                result = null;
            }

            return result;
        }

        /// <summary>
        /// Retrieve the <see cref="InvoiceTrustWithdrawalReport"/> ids
        /// </summary>
        /// <param name="context">Provides the <see cref="Context"/></param>
        /// <param name="entity">Provides the entity to retrieve</param>
        /// <param name="idAttribute">Provides the id attribute to retrieve the ids from</param>
        /// <param name="alias">Provides an alias</param>
        /// <param name="sortDescriptor">Provides the optional sort description to use</param>
        /// <param name="searchWords">Provides the optional filter with search words</param>
        /// <param name="filters">Provides the filters, optional</param>
        /// <param name="additionalCriteria">Provides an optional critieria to apply</param>
        /// <returns>Returns a list of integers</returns>
        public static List<int> GetInvoiceTrustWithdrawalReportIds(Context context,
            Enum entity, Enum idAttribute,
            string alias = null, 
            SortDescriptor sortDescriptor = null,
            string[] searchWords = null,
            FilterCollection filters = null, ICriteria additionalCriteria = null)
        {
            InvoiceTrustWithdrawalReport item = new InvoiceTrustWithdrawalReport(context);

            ICriteria cr = BuildInvoiceTrustWithdrawalReportCriteria(context, searchWords, filters, additionalCriteria);

            // The sort descriptor is set before GetIds, just as the report does before loading.
            item.SortDescriptor = sortDescriptor;

            return item.GetIds(entity, idAttribute, alias, cr);
        }

        /// <summary>
        /// Get the total number of ids
        /// </summary>
        /// <param name="context">Provides the <see cref="Context"/></param>
        /// <param name="searchWords">Provides the optional filter with search words</param>
        /// <param name="filters">Provides the optional filters</param>
        /// <param name="additionalCritria">Provides an optional criteria</param>
        /// <returns>Returns the number of items</returns>
        public static long GetInvoiceTrustWithdrawalReportCount(Context context,
            string[] searchWords = null,
            FilterCollection filters=null, ICriteria additionalCritria=null)
        {
            InvoiceTrustWithdrawalReport item = new InvoiceTrustWithdrawalReport(context);

            ICriteria cr = BuildInvoiceTrustWithdrawalReportCriteria(context, searchWords, filters, additionalCritria);

            return item.QueryCount(cr);
        }

        /// <summary>
        /// Build the <see cref="InvoiceTrustWithdrawalReport"/> critieria
        /// </summary>
        /// <param name="context">Provides the <see cref="Context"/></param>
        /// <param name="filters">Provides the filters, optional</param>
        /// <param name="searchWords">Provides the optional filter with search words</param>
        /// <param name="additionalCritria">Provides an optional critieria to apply</param>
        /// <returns>Returns a <see cref="Criteria"/> object</returns>
        public static Criteria BuildInvoiceTrustWithdrawalReportCriteria(Context context,
            string[] searchWords, FilterCollection filters, ICriteria additionalCritria)
        {
            Criteria critria = new Criteria();

            #region SearchWords

            if (searchWords != null)
            {
                // Blank and whitespace-only words are skipped, so an array holding only blanks
                // adds no condition at all and the criteria stays empty.
                if (searchWords.Any(x => !string.IsNullOrWhiteSpace(x)))
                {
                    foreach (string searchWord in searchWords.Where(x => !string.IsNullOrWhiteSpace(x)))
                    {
                        // Each search word gets its own OR group over matter number, matter
                        // description, client actor name and transaction number; the groups are
                        // joined with AND, so every word must match at least one of these fields.
                        // For example "smith 1042" needs "smith" in one field and "1042" in one
                        // field, which may be the same field or different ones.
                        Criteria subc = new Criteria();					

				        subc.Add(new Criterion(IndexedDataEntity.Matter, IndexedMatterAttributes.Number, searchWord, Criterion.Operators.Like), Criteria.LogicalOperartors.Or);
                        subc.Add(new Criterion(IndexedDataEntity.Matter, IndexedMatterAttributes.Description, searchWord, Criterion.Operators.Like), Criteria.LogicalOperartors.Or);
                        // The actor criterion carries the "client_actor" alias, so the name is
                        // matched against the actor joined under that alias.
                        subc.Add(new Criterion(IndexedDataEntity.Actor, IndexedActorAttributes.Name, searchWord, Criterion.Operators.Like, "client_actor"), Criteria.LogicalOperartors.Or);
                        subc.Add(new Criterion(IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.Number, searchWord, Criterion.Operators.Like), Criteria.LogicalOperartors.Or);

                        critria.Add(subc, Criteria.LogicalOperartors.And);
                    }
                }
            }

            #endregion

            #region Filters

            // filters

            if (filters != null)
    			critria.Add(filters.ToCriteria(), Criteria.LogicalOperartors.And);

            #endregion

            #region AdditionalCriteria

            if (additionalCritria != null)
                critria.Add(additionalCritria, Criteria.LogicalOperartors.And);

            #endregion

            // Returns null rather than an empty criteria when nothing was added, so callers pass
            // null on to Load, GetIds and QueryCount whenever there are no search words, filters
            // or extra criteria.
            if (!critria.IsEmpty)
                return critria;
            else
                return null;
        }

        /// <summary>
        /// Synchronises the <see cref="FilterCollection"/> with the criteria
        /// </summary>
        /// <param name="context">Provides the <see cref="Context"/></param>
        /// <param name="filters">Provides the <see cref="FilterCollection"/></param>
        /// <param name="searchWords">Provides the optional filter with search words</param>
        /// <param name="additionalCriteria">Provides an optional criteria</param>
        /// <param name="syncWithSearchWordsOnly">True to sync with search words only; otherwise sync with the standard criteria</param>
        public static void SyncFilters(Context context, FilterCollection filters, string[] searchWords = null, ICriteria additionalCriteria = null, bool syncWithSearchWordsOnly = true)
        {
            // The sync is skipped entirely when the permission manager reports no possible read
            // access to InvoiceTrustWithdrawal, and the filters are then left as they were.
            if (Singleton<PermissionManager>.Instance.CouldHaveAccess(typeof(InvoiceTrustWithdrawal), BTFeaturePermission.Actions.Read, context))
            {
                DAInvoiceTrustWithdrawalReport da = new DAInvoiceTrustWithdrawalReport(context.Storage);

                // When syncWithSearchWordsOnly is true the filters are left out of the criteria,
                // so the filter collection is synced against search words and additional criteria
                // alone and not against its own current selection.
                ICriteria cr = BuildInvoiceTrustWithdrawalReportCriteria(context, searchWords, syncWithSearchWordsOnly ? null : filters, additionalCriteria);

                BTFilter.SyncFilters(da, cr, filters, context);
            }
        }

        /// <summary>
        /// Compute the Authorized amount using the <see cref="SubLedgerTransaction.MatterId"/> as criteria
        /// </summary>
        /// <param name="context">Provides the <see cref="Context"/></param>
        /// <param name="SrcMatterIds">Provides <see cref="Matter"/>s to include</param>
        /// <returns>Returns the computed value, or zero when no invoice is found</returns>
        public static decimal ComputeAutorizedAmount(Context context, int[] SrcMatterIds)
        {
            SubLedgerTransactionCollection col = new SubLedgerTransactionCollection(context);
            Criteria cr = new Criteria();

            cr.Add(new Criterion(
                    LedgerEntity.SubLedgerTransaction,
                    SubLedgerTransactionAttributes.TransType,
                    new SubLedgerTransactionType[] { SubLedgerTransactionType.Invoice },
                    Criterion.Operators.In), Criteria.LogicalOperartors.And);

            cr.Add(new Criterion(
                LedgerEntity.SubLedgerTransaction,
                SubLedgerTransactionAttributes.MatterId,
                SrcMatterIds,
                Criterion.Operators.In), Criteria.LogicalOperartors.And);

            // The first step collects the ids of invoice-type sub-ledger transactions on the given
            // matters, so only their withdrawals can be summed.
            List<int> ids = col.GetIds(null, cr, true);

            // With no matching invoices the second query is never run, and the result is zero.
            if (ids.Any())
            {
                InvoiceTrustWithdrawalCollection itCollection = new InvoiceTrustWithdrawalCollection(context);
                cr = new Criteria();
                cr.Add(new Criterion(
                    LedgerEntity.InvoiceTrustWithdrawal,
                    InvoiceTrustWithdrawalAttributes.InvoiceId,
                    ids.ToArray(),
                    Criterion.Operators.In), Criteria.LogicalOperartors.And);
                // Only active withdrawals count toward the authorized amount.
                cr.Add(new Criterion(
                    LedgerEntity.InvoiceTrustWithdrawal,
                    InvoiceTrustWithdrawalAttributes.IsActive,
                    true,
                    Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
                itCollection.Load(cr, 0, 0);

                // Each active withdrawal's Amount is added once per row. For example, rows of
                // 100.00 and 250.50 give 350.50.
                return itCollection.Sum(x => x.Amount);
            }

            return decimal.Zero;
        }

        /// <summary>
        /// Retrieve related Invoice for the given side of the transaction withrawal
        /// </summary>
        /// <param name="withdrawal">Provides the withdrawal side of the transactino as <see cref="SubLedgerTransaction"/></param>
        /// <returns>Returns a <see cref="InvoiceTrustWithdrawalCollection"/></returns>
        public static InvoiceTrustWithdrawalCollection GetRelatedInvoice(SubLedgerTransaction withdrawal)
        {
            InvoiceTrustWithdrawalCollection collection = new InvoiceTrustWithdrawalCollection(withdrawal.Context);
            Criteria cr = new Criteria();

            // The match is on WithdrawalId equal to the given transaction's Id, so a transaction
            // with several linked invoice withdrawals returns all of them.
            cr.Add(new Criterion(
                    LedgerEntity.InvoiceTrustWithdrawal,
                    InvoiceTrustWithdrawalAttributes.WithdrawalId,
                    withdrawal.Id,
                    Criterion.Operators.Equal), Criteria.LogicalOperartors.And);

            // Offset and limit of zero are passed here as in the other unpaged loads in this
            // class.
            collection.Load(cr, 0, 0);

            return collection;
        }
        
        /// <summary>
        /// Retrieve the <see cref="InvoiceTrustWithdrawalCollection"/> database items related to <see cref="Matter"/> contained in the <see cref="InvoiceTrustWithdrawalReport"/>
        /// </summary>
        /// <param name="matterId">Provides the <see cref="Matter"/> identifier</param>
        /// <param name="context">Provides the <see cref="Context"/> in which we want to load the collection</param>
        /// <returns>Returns null or an instance of <see cref="InvoiceTrustWithdrawalCollection"/> containing results</returns>
        public static InvoiceTrustWithdrawalCollection GetMatterAuthorizedWithdrawal(int matterId, Context context)
        {
            InvoiceTrustWithdrawalReport report = new InvoiceTrustWithdrawalReport(context);

            Criteria cr = new Criteria();

            cr.Add(new Criterion(
                    IndexedDataEntity.Matter,
                    StandardAttributes.Id,
                    matterId,
                    Criterion.Operators.Equal), Criteria.LogicalOperartors.And);

            cr.Add(new Criterion(
                    LedgerEntity.InvoiceTrustWithdrawal,
                    InvoiceTrustWithdrawalAttributes.IsActive,
                    true,
                    Criterion.Operators.Equal), Criteria.LogicalOperartors.And);

            // The matter and active conditions go in as additional criteria with no search words
            // or filters, so the result is these two conditions joined by AND.
            ICriteria c = BuildInvoiceTrustWithdrawalReportCriteria(context, null, null, cr);

            // The report is loaded first to find which withdrawal rows belong to the matter; its
            // Ids are then used to load the withdrawal entities themselves.
            report.Load(c, 0, 0);

            // Null is returned both when the report has no rows and when the second load finds
            // none, never an empty collection.
            if (report.Any())
            {
                InvoiceTrustWithdrawalCollection collection = new InvoiceTrustWithdrawalCollection(context);

                cr = new Criteria();
                // The second load filters only by the Ids from the report and does not repeat the
                // active condition.
                cr.Add(new Criterion(
                    LedgerEntity.InvoiceTrustWithdrawal,
                    StandardAttributes.Id,
                    report.Select(x => x.Id).ToArray(),
                    Criterion.Operators.In), Criteria.LogicalOperartors.And);

                collection.Load(cr, 0, 0);

                if (collection.Any())
                {
                    return collection;
                }
            }

            return null;
        }
    }
}
