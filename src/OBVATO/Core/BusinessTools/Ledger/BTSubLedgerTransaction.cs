/*
 * Builds query criteria for the sub-ledger transaction index and uses them to search, list ids,
 * count, sync filters and load aggregates. Every search path passes through BuildCriteria, which
 * joins search words, filters and extra criteria with AND. The file also loads billable,
 * not-invoiced, non-canceled activities for a set of matters. GetInvoiceAdjustedActivities then
 * spreads adjustment activities over those matters, one fee category at a time, before taxes are
 * computed on the result. The methods shown keep no state between calls and build a new Criteria
 * object on each call.
 */
#region "Imports"

using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Classes;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.MetaData;
using OBVATO.Utilities;
using OBVATO.Utilities.Helpers;
using static OBVATO.Utilities.Extensions.ListExtension;
using static OBVATO.Utilities.Extensions.DecimalExtension;

#endregion

namespace OBVATO.Core.BusinessTools.Ledger
{
    public static partial class BTSubLedgerTransaction
    {
        /// <summary>
        /// Starts from a rule that excludes ExpenseAccountDraft transactions and ANDs each optional
        /// restriction onto it, so a caller can stack several restrictions in one criteria object.
        /// A null argument adds nothing. isExpense is only tested against null: when it is null,
        /// the context's matter preset criteria are added, and any true or false value skips them.
        /// </summary>
        public static ICriteria GetIndexedSubLedgerTransactionAdditionalCriteria(Context context, int[] matterIds, bool? supplierOnly = null, int[] TransactionTypeSystemIds = null, string transactionNumber = null,
            bool? isExpense = null)
        {
            Criteria criteria = new Criteria();
            criteria.Add(new Criterion(IndexedDataEntity.SubLedgerTransaction, 
                IndexedSubLedgerTransactionAttributes.Type, Convert.ToInt32(SubLedgerTransactionType.ExpenseAccountDraft), 
                Criterion.Operators.NotEqual), Criteria.LogicalOperartors.And);
            // An empty matterIds array matches neither branch, so it adds no matter restriction,
            // the same as null. One id gives an equality criterion and two or more give an In
            // criterion.
            if (matterIds != null)
            {
                if (matterIds.Length > 1)
                {
                    criteria.Add(new Criterion(IndexedDataEntity.SubLedgerTransaction, 
                        IndexedSubLedgerTransactionAttributes.MatterId, matterIds, Criterion.Operators.In), Criteria.LogicalOperartors.And);
                }
                else if (matterIds.Length == 1)
                {
                    criteria.Add(new Criterion(IndexedDataEntity.SubLedgerTransaction, 
                            IndexedSubLedgerTransactionAttributes.MatterId, matterIds[0]),
                        Criteria.LogicalOperartors.And);
                }
            }

            if (supplierOnly != null)
            {
                // When supplierOnly is true, matters whose type system id is in this list are
                // excluded (NotIn). When it is false, only those matters are kept (In).
                List<int> systemids = new List<int> { 14, 18 };
                criteria.Add(new Criterion(IndexedDataEntity.Matter, IndexedMatterAttributes.TypeSystemId, systemids.ToArray(), supplierOnly.GetValueOrDefault() ? Criterion.Operators.NotIn : Criterion.Operators.In), Criteria.LogicalOperartors.And);
            }

            if (TransactionTypeSystemIds != null)
            {
                // This In criterion is ANDed with the draft exclusion above, so drafts stay
                // excluded even if their type is in the list.
                criteria.Add(new Criterion(IndexedDataEntity.SubLedgerTransaction,
                    IndexedSubLedgerTransactionAttributes.Type, TransactionTypeSystemIds, Criterion.Operators.In), Criteria.LogicalOperartors.And);
            }

            if (!string.IsNullOrEmpty(transactionNumber))
            {
                criteria.Add(new Criterion(IndexedDataEntity.SubLedgerTransaction, 
                    IndexedSubLedgerTransactionAttributes.Number, transactionNumber, Criterion.Operators.Like), Criteria.LogicalOperartors.And);
            }

            if (isExpense == null)
            {
                // The returned criteria are added only when they are non-null and not empty, so a
                // context without presets leaves the query unchanged.
                var matterCriteria =  BTMatter.BuildIndexedMatterPresetCriteria(null, null, context, false, true);
                if (matterCriteria != null && !matterCriteria.IsEmpty) criteria.Add(matterCriteria, Criteria.LogicalOperartors.And);
            }

            return (criteria.IsEmpty) ? null : criteria;
        }
        /// <summary>
        /// When attributes are given, runs a projection query for those attributes; otherwise loads
        /// full rows. Note that offset is passed before limit in both calls. Any status other than
        /// Success returns null instead of a partial collection, so callers must check for null.
        /// </summary>
        public static IndexedSubLedgerTransactionCollection SearchSubLedgerTransactions(Context context,
            SortDescriptor sortDescriptor = null, string[] searchWords = null, FilterCollection filters = null,
            ICriteria additionalCriteria = null, Enum[] attributes = null, uint limit = 0, uint offset = 0)
        {
            IndexedSubLedgerTransactionCollection result = new IndexedSubLedgerTransactionCollection(context,
                searchWords);

            Criteria criteria = BuildCriteria(searchWords, filters, additionalCriteria);

            result.SortDescriptor = sortDescriptor;

            Status status = Status.Success;

            if (attributes != null)
            {
                status = result.Query(attributes, criteria, offset, limit);
            }
            else
            {
                status = result.Load(criteria, offset, limit);
            }

            if (status != Status.Success)
            {
                result = null;
            }

            return result;
        }
        /// <summary>
        /// Uses the same criteria as SearchSubLedgerTransactions but fetches only the values of
        /// idAttribute, honouring the sort descriptor.
        /// </summary>
        public static List<int> SearchSubLedgerTransactionIds(Context context,
            SortDescriptor sortDescriptor = null, string[] searchWords = null, FilterCollection filters = null,
            ICriteria additionalCriteria = null, Enum idAttribute = null)
        {
            IndexedSubLedgerTransactionCollection collection = new IndexedSubLedgerTransactionCollection(context,
                    searchWords);

            Criteria criteria = BuildCriteria(searchWords, filters, additionalCriteria);

            collection.SortDescriptor = sortDescriptor;

            return collection.GetIds(idAttribute, criteria, false);
        }

        /// <summary>
        /// Counts the rows matching BuildCriteria without loading them, so paging totals agree with
        /// the searches above.
        /// </summary>
        public static long CountSubLedgerTransactions(Context context, string[] searchWords = null,
            FilterCollection filters = null, ICriteria additionalCritria = null)
        {
            IndexedSubLedgerTransactionCollection result = new IndexedSubLedgerTransactionCollection(context,
                searchWords);

            Criteria criteria = BuildCriteria(searchWords, filters, additionalCritria);

            return result.QueryCount(criteria);
        }

        public static IndexedSubLedgerTransactionFilters CreateFilters(Context context)
        {
            IndexedSubLedgerTransactionFilters result = new IndexedSubLedgerTransactionFilters(context);

            // Initialize(true) runs before the filter set is returned, so callers receive filters
            // that are ready to use.
            result.Initialize(true);

            return result;
        }

        public static void SyncFilters(Context context, FilterCollection filters, string[] searchWords = null,
            ICriteria additionalCriteria = null, bool syncWithSearchWordsOnly = true)
        {
            // If the permission manager reports that the context cannot read indexed sub-ledger
            // transactions, the method returns and leaves the filters untouched.
            if (Singleton<PermissionManager>.Instance.CouldHaveAccess(typeof(IndexedSubLedgerTransaction), BTFeaturePermission.Actions.Read, context))
            {
                DataAccessBase dataAccess = new DAIndexedSubLedgerTransaction(context.Storage);

                // With syncWithSearchWordsOnly set (the default), the filters are left out of the
                // criteria they are synced against. Their state then reflects only the search
                // words and the additional criteria.
                Criteria criteria = BuildCriteria(searchWords, syncWithSearchWordsOnly ? null : filters,
                    additionalCriteria);

                BTFilter.SyncFilters(typeof(IndexedSubLedgerTransaction), dataAccess, criteria, filters, context);
            }
        }

        /// <summary>
        /// Each non-blank search word becomes its own group: search string Similar to the word, OR
        /// matter number Like it, OR actor name Like it. The groups are ANDed, so every word must
        /// match somewhere. For example, words "smith" and "42" require (a field matching smith)
        /// AND (a field matching 42). Blank or whitespace words are skipped, and the method returns
        /// null when nothing was added.
        /// </summary>
        public static Criteria BuildCriteria(string[] searchWords, FilterCollection filters,
            ICriteria additionalCritria)
        {
            Criteria criteria = new Criteria();

            if (searchWords != null)
            {
                foreach (string keyword in searchWords.Where(x => !string.IsNullOrWhiteSpace(x)))
                {
                    Criteria criteriaWords = new Criteria();
                    criteriaWords.Add(
                        new Criterion(IndexedDataEntity.SubLedgerTransaction, StandardIndexedAttributes.SearchString,
                            keyword, Criterion.Operators.Similar), Criteria.LogicalOperartors.And);

                    criteriaWords.Add(new Criterion(IndexedDataEntity.Matter, IndexedMatterAttributes.Number, keyword,
                        Criterion.Operators.Like), Criteria.LogicalOperartors.Or);
                    criteriaWords.Add(new Criterion(IndexedDataEntity.Actor, IndexedActorAttributes.Name, keyword,
                        Criterion.Operators.Like), Criteria.LogicalOperartors.Or);


                    criteria.Add(criteriaWords, Criteria.LogicalOperartors.And);
                }
            }

            if (filters != null)
            {
                criteria.Add(filters.ToCriteria(), Criteria.LogicalOperartors.And);
            }

            if (additionalCritria != null)
            {
                criteria.Add(additionalCritria, Criteria.LogicalOperartors.And);
            }

            return (criteria.IsEmpty) ? null : criteria;
        }
        
        /// <summary>
        /// Loads aggregate values over the same criteria the searches use, and returns null when
        /// the load fails.
        /// </summary>
        public static IndexedSubLedgerTransactionAggregate GetTransactionsAggregate(Context context,
            string[] searchWords = null, FilterCollection filters = null, ICriteria additionalCritria = null)
        {
            IndexedSubLedgerTransactionAggregate result = new IndexedSubLedgerTransactionAggregate(context);

            Criteria criteria = BuildCriteria(searchWords, filters, additionalCritria);

            if (result.Load(criteria) != Status.Success)
            {
                result = null;
            }

            return result;
        }

        /// <summary>
        /// A null matterIds puts no restriction on matters, while an empty collection returns null
        /// so callers load nothing. The not-invoiced rule uses the range end, or null when there is
        /// no range. Only facturable definitions are kept, and the canceled state is excluded only
        /// when its classification can be resolved.
        /// </summary>
        private static Criteria GetIndexedActivitiesCriteria(IEnumerable<int> matterIds, Context context, DateRange range = null)
        {
            if (matterIds != null && !matterIds.Any())
            {
                return null;
            }

            Criteria criteria = new Criteria();

            if (matterIds != null)
            {
                criteria.Add(new Criterion(IndexedDataEntity.Activity, IndexedActivityAttributes.MatterId,
                    matterIds, Criterion.Operators.In), Criteria.LogicalOperartors.And);
            }

            criteria.Add(BTTEC.GetNotInvoicedCriteria(range?.End), Criteria.LogicalOperartors.And);

            if (range != null)
            {
                BTCriteria.AddDateRangeCriteria(criteria, IndexedDataEntity.Activity, IndexedActivityAttributes.TecDate, range);
            }

            criteria.Add(new Criterion(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.IsFacturable, true,
                Criterion.Operators.Equal), Criteria.LogicalOperartors.And);

            ClassificationItem canceledStatus = BTActivity.GetDefaultStatusClassification(context, ActivityStatusIds.Canceled);

            if (canceledStatus != null)
            {
                criteria.Add(new Criterion(IndexedDataEntity.Activity, IndexedActivityAttributes.State, canceledStatus.Id,
                    Criterion.Operators.NotEqual), Criteria.LogicalOperartors.And);
            }

            return criteria;
        }

        /// <summary>
        /// When the criteria are null (an empty matter list), the collection is returned without
        /// loading, so the caller gets an empty sequence.
        /// </summary>
        public static IEnumerable<IndexedActivity> GetIndexedActivities(IEnumerable<int> matterIds, Context context, DateRange range = null)
        {
            IndexedActivityCollection result = new IndexedActivityCollection(context, null);

            Criteria criteria = GetIndexedActivitiesCriteria(matterIds, context, range);

            if (criteria != null)
            {
                result.Load(criteria, 0, 0);
            }

            return result.OfType<IndexedActivity>();
        }

        /// <summary>
        /// Works in two steps: first gets matching ids from the activity index, then loads the full
        /// Activity entities by those ids. When no ids match, the entity query is skipped and an
        /// empty list is returned.
        /// </summary>
        public static IEnumerable<Activity> GetActivities(IEnumerable<int> matterIds, Context context, DateRange range = null)
        {
            ActivityCollection result = new ActivityCollection(context);

            Criteria criteria = GetIndexedActivitiesCriteria(matterIds, context, range);

            if (criteria == null)
            {
                return result;
            }

            IndexedActivityCollection indexedActivities = new IndexedActivityCollection(context, null);

            List<int> ids = indexedActivities.GetIds(null, criteria, true);

            if (ids.Any())
            {
                criteria = new Criteria();
                criteria.Add(new Criterion(EventEntity.Activity, StandardAttributes.Id, ids.ToArray(),
                    Criterion.Operators.In), Criteria.LogicalOperartors.And);

                result.Load(criteria, 0, 0);
            }

            return result.ToList();
        }

        /// <summary>
        /// Activities with IsNew set count as adjustments and the rest as originals. The input is
        /// returned unchanged when it spans at most one matter or holds no adjustments. Otherwise
        /// the result starts with the originals only, and each category's non-zero adjustment total
        /// is redistributed into per-matter adjustment activities.
        /// </summary>
        public static IEnumerable<Activity> GetInvoiceAdjustedActivities(Matter mainMatter, IEnumerable<int> matterIds, IEnumerable<Activity> activities)
        {
            if (activities.Select(x => x.MatterId).Distinct().Count() <= 1)
            {
                return activities;
            }

            Predicate<Activity> isAdjustement = x => x.IsNew;

            List<Activity> adjustments = activities.Where(x => isAdjustement(x)).ToList();

            if (adjustments.Count == 0)
            {
                return activities;
            }

            List<Activity> originals = activities.Except(adjustments).ToList();
            List<Activity> result = new List<Activity>(originals);

            bool legal = false;
            bool outlay = false;

            // The four passes cover legal and outlay (i=0), legal only (i=1), outlay only (i=2)
            // and neither (i=3). They come from i/2==0 for legal and i%2==0 for outlay.
            for (int i = 0; i < 4; i++)
            {
                legal = i / 2 == 0;
                outlay = i % 2 == 0;

                List<Activity> categoryActivities = originals
                    .Where(x => x.Definition.IsOutlay == outlay && x.Definition.IsLegalFees == legal).ToList();
                // Zero-amount adjustments are left out here, and all adjustments are missing from
                // result, so zero ones disappear from the output.
                List<Activity> categoryAdjustments = adjustments
                    .Where(x => x.Definition.IsOutlay == outlay && x.Definition.IsLegalFees == legal && x.InvoicableAmount.AmountIsNotZero()).ToList();

                if (!categoryAdjustments.Any())
                {
                    continue;
                }

                decimal remaining = categoryAdjustments.Sum(x => x.InvoicableAmount);

                // Flat-rate allocation runs only in the neither-legal-nor-outlay pass. Each
                // flat-rate matter in matterIds with a positive fixed price first receives its
                // fixed price. For example, remaining 500 and a fixed price of 300 on matter A
                // give A's adjustment 300 and leave 200.
                if (!legal && !outlay && matterIds.Any())
                {
                    MatterCollection matters = new MatterCollection(mainMatter.Context);
                    Criteria matterCriteria = new Criteria();
                    matterCriteria.Add(new Criterion(MatterEntity.Matter, StandardAttributes.Id, matterIds.ToArray(),
                        Criterion.Operators.In), Criteria.LogicalOperartors.And);
                    matterCriteria.Add(new Criterion(MatterEntity.Matter, MatterAttributes.PricingModeSystemId, PricingModeIds.FlatRate,
                        Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
                    matters.Load(matterCriteria, 0, 0);

                    foreach (Matter matter in matters.Where(x => x.FixedPriceAmount.AmountIsPositive(false)))
                    {
                        Activity adjustment = result.FirstOrDefault(x => isAdjustement(x) && x.MatterId == matter.Id &&
                            x.Definition.IsOutlay == outlay && x.Definition.IsLegalFees == legal);

                        if (adjustment == null)
                        {
                            // A new clone is also added to categoryActivities, so its matter, with
                            // the fixed price added below, takes part in the proportional split
                            // that follows.
                            adjustment = categoryAdjustments.First().Clone(false, false, false);
                            adjustment.InvoicableAmount = decimal.Zero;
                            result.Add(adjustment);
                            categoryActivities.Add(adjustment);
                        }

                        adjustment.MatterId = matter.Id;
                        adjustment.InvoicableAmount += matter.FixedPriceAmount;
                        adjustment.Amount = adjustment.InvoicableAmount;
                        remaining -= matter.FixedPriceAmount;
                    }
                }

                // When fixed prices use up the whole total, nothing more is distributed for this
                // category.
                if (!remaining.AmountIsNotZero())
                {
                    continue;
                }

                List<int> categoryMatterIds = categoryActivities.Select(x => x.MatterId).Distinct().ToList();

                if (categoryMatterIds.Count == 0)
                {
                    // With no originals in the category, the clone keeps the matter of the first
                    // adjustment and carries the full remainder.
                    Activity adjustment = categoryAdjustments.First().Clone(false, false, false);
                    adjustment.InvoicableAmount = decimal.Zero;
                    result.Add(adjustment);
                    adjustment.InvoicableAmount += remaining;
                    adjustment.Amount = adjustment.InvoicableAmount;
                }
                else if (categoryMatterIds.Count == 1)
                {
                    // This lookup and the assignment below use categoryMatterIds[0]. The remainder
                    // goes to the single matter that holds the originals of this category.
                    Activity adjustment = result.FirstOrDefault(x => isAdjustement(x) && x.MatterId == categoryMatterIds[0] &&
                        x.Definition.IsOutlay == outlay && x.Definition.IsLegalFees == legal);

                    if (adjustment == null)
                    {
                        adjustment = categoryAdjustments.First().Clone(false, false, false);
                        adjustment.InvoicableAmount = decimal.Zero;
                        result.Add(adjustment);
                    }

                    adjustment.MatterId = categoryMatterIds[0];
                    adjustment.InvoicableAmount += remaining;
                    adjustment.Amount = adjustment.InvoicableAmount;
                }
                else
                {
                    // Splits the remainder in proportion to each matter's invoicable amount in
                    // this category. For example, remaining 90 with matter totals 200 and 100
                    // gives shares of 60 and 30.
                    decimal categoryTotal = categoryActivities.Sum(x => x.InvoicableAmount);
                    decimal unallocated = remaining;

                    if (categoryTotal.AmountIsNotZero())
                    {
                        Activity adjustment = null;

                        foreach (int matterId in categoryMatterIds)
                        {
                            decimal matterTotal = categoryActivities.Where(x => x.MatterId == matterId).Sum(x => x.InvoicableAmount);

                            adjustment = result.FirstOrDefault(x => isAdjustement(x) && x.MatterId == matterId &&
                                x.Definition.IsOutlay == outlay && x.Definition.IsLegalFees == legal);

                            if (adjustment == null)
                            {
                                adjustment = categoryAdjustments.First().Clone(false, false, false);
                                adjustment.InvoicableAmount = decimal.Zero;
                                result.Add(adjustment);
                            }

                            adjustment.MatterId = matterId;
                            // Each share is passed through AsAmount. Whatever rounding leaves in
                            // unallocated is later added to the adjustment of the last matter in
                            // the loop, so the shares still add up to remaining.
                            decimal share = (remaining * matterTotal / categoryTotal).AsAmount();
                            adjustment.InvoicableAmount += share;
                            adjustment.Amount = adjustment.InvoicableAmount;
                            unallocated -= share;
                        }

                        if (unallocated.AmountIsNotZero())
                        {
                            adjustment.InvoicableAmount += unallocated;
                            adjustment.Amount = adjustment.InvoicableAmount;
                        }
                    }
                    else
                    {
                        // When the category's originals total zero, there is no basis for a
                        // proportional split. A single clone takes the whole remainder, keeping
                        // the matter of the first adjustment.
                        Activity adjustment = categoryAdjustments.First().Clone(false, false, false);
                        adjustment.InvoicableAmount = remaining;
                        adjustment.Amount = adjustment.InvoicableAmount;
                        result.Add(adjustment);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Returns an empty list for null or empty input. Otherwise every activity is taxed using
        /// the matter of the first activity, with rounding on.
        /// </summary>
        public static IEnumerable<TaxDetails> ComputeInvoiceTaxes(IEnumerable<Activity> activities, DateTime date)
        {
            if (activities == null || !activities.Any())
            {
                return new List<TaxDetails>();
            }

            Matter matter = activities.First().Matter;

            return ComputeActivitiesTaxes(activities, matter, date, true);
        }

        /// <summary>
        /// Wraps the single activity in an array so it goes through the same tax computation as a
        /// whole invoice, and the caller chooses whether to round.
        /// </summary>
        public static IEnumerable<TaxDetails> ComputeActivityTaxes(Activity activity, Matter matter, DateTime date, bool round)
        {
            return ComputeActivitiesTaxes(new Activity[] { activity }, matter, date, round);
        }

	}
}
