/*
 * Static helpers for share categories. They copy a category with its notes into a corporation and
 * save it as a duplicate, and they search, count and sync filters for indexed share categories
 * through criteria built by BTFilter. They also rebuild indexed categories in pages, answer
 * questions about a corporation's open and closed categories, and compute capital amounts from
 * share transactions. GetCapitalSharesTotalAmount gets date-ordered transactions from
 * GetCapitalTransactions and uses GetCapitalShareTotal for share quantities. For conversions it
 * calls itself with the transactions already processed, so that inner call filters in memory
 * instead of querying the database.
 */
namespace OBVATO.Core.BusinessTools
{
    using OBVATO.Core.Corporate.DataObjects;
    using OBVATO.Core.DataAccess;
    using OBVATO.Core.DataObjects;
    using OBVATO.Core.Filter;
    using OBVATO.Core.Indexing;
    using OBVATO.Core.Types;
    using OBVATO.Utilities;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class BTShareCategory
    {
        /// <summary>
        /// Creates a new Note bound to shareCategory for each source note and copies only Value and
        /// Date. The source notes stay where they are, and an empty collection adds nothing. The
        /// new notes are only added to the Notes collection here; saving them is left to the
        /// caller.
        /// </summary>
        public static void TransferNotes(Context context, ShareCategory shareCategory, IEnumerable<Note> noteCollection)
        {
            foreach (var note in noteCollection)
            {
                Note newNote = new Note(shareCategory, context);
                newNote.Value = note.Value;
                newNote.Date = note.Date;

                shareCategory.Notes.Add(newNote);
            }
        }

        /// <summary>
        /// Builds a new, unsaved category by copying properties one by one. Properties not assigned
        /// here keep whatever the constructor gives them, so a new property on ShareCategory must
        /// be added here to be carried over.
        /// </summary>
        public static ShareCategory CopyShareCategory(Context context, CorporationInfo newParent, ShareCategory shareCategory)
        {
            var newCategory = new ShareCategory(context);

            newCategory.AuthorizedQuantity = shareCategory.AuthorizedQuantity;
            newCategory.CertificateNextNumber = shareCategory.CertificateNextNumber;
            newCategory.CertificatePrefix = shareCategory.CertificatePrefix;
            newCategory.CompanyChargesSubjection = shareCategory.CompanyChargesSubjection;
            newCategory.CompanyRedemptionRight = shareCategory.CompanyRedemptionRight;
            newCategory.ConversionRight = shareCategory.ConversionRight;
            // The copy is attached to newParent rather than to the source's corporation, so a
            // category can be copied into a different corporation.
            newCategory.Corporation = newParent;
            newCategory.Currency = shareCategory.Currency;
            newCategory.Description = shareCategory.Description;
            newCategory.DividendComputedOn = shareCategory.DividendComputedOn;
            newCategory.DividendDiscretionary = shareCategory.DividendDiscretionary;
            newCategory.DividendFixedRateType = shareCategory.DividendFixedRateType;
            newCategory.DividendFrequency = shareCategory.DividendFrequency;
            newCategory.DividendIsCumulative = shareCategory.DividendIsCumulative;
            newCategory.DividendRank = shareCategory.DividendRank;
            newCategory.DividendRate = shareCategory.DividendRate;
            newCategory.DividendRight = shareCategory.DividendRight;
            newCategory.DividendVariableRateBasedOn = shareCategory.DividendVariableRateBasedOn;
            newCategory.End = shareCategory.End;
            newCategory.EndorsementSubjection = shareCategory.EndorsementSubjection;
            newCategory.HasTransfertRestrictions = shareCategory.HasTransfertRestrictions;
            newCategory.IsFixedRate = shareCategory.IsFixedRate;
            newCategory.Name = shareCategory.Name;
            newCategory.PreemptionRight = shareCategory.PreemptionRight;
            newCategory.ProfitRight = shareCategory.ProfitRight;
            newCategory.PurchaseRight = shareCategory.PurchaseRight;
            newCategory.ReimbursementRank = shareCategory.ReimbursementRank;
            newCategory.ReimbursementRemaining = shareCategory.ReimbursementRemaining;
            newCategory.ReimbursementRight = shareCategory.ReimbursementRight;
            newCategory.Series = shareCategory.Series;
            newCategory.ShareholderAgreementSubjection = shareCategory.ShareholderAgreementSubjection;
            newCategory.ShareholderRedemptionRight = shareCategory.ShareholderRedemptionRight;
            newCategory.Start = shareCategory.Start;
            newCategory.Type = shareCategory.Type;
            newCategory.UnanimousShareholderAgreementSubjection = shareCategory.UnanimousShareholderAgreementSubjection;
            newCategory.ValuePerShare = shareCategory.ValuePerShare;
            newCategory.VetoRight = shareCategory.VetoRight;
            newCategory.VetoRightPercentage = shareCategory.VetoRightPercentage;
            newCategory.VotePerShare = shareCategory.VotePerShare;

            // Notes are copied onto newCategory, not onto the source, so each copied note refers
            // to the copy.
            TransferNotes(context, newCategory, shareCategory.Notes);

            return newCategory;
        }

        /// <summary>
        /// Copies the category into corpoRef, adds a language-dependent suffix to the name and
        /// returns the Status of Save. For example, "Class A" becomes "Class A_DUPLIQUÉE" under a
        /// French culture and "Class A_DUPLICATED" under any other.
        /// </summary>
        public static Status DuplicateShareCategory(CorporationInfo corpoRef, ShareCategory category, Context context)
        {
            var newCategory = CopyShareCategory(context, corpoRef, category);
            
            // Only the two-letter language code is compared, so every French regional culture gets
            // the French suffix.
            if (context.Culture.TwoLetterISOLanguageName == "fr")
                newCategory.Name += "_DUPLIQUÉE";
            else
                newCategory.Name += "_DUPLICATED";

            return newCategory.Save();
        }

        /// <summary>
        /// Search share category Ids from database.
        /// </summary>
        /// <param name="context">Context</param>
        /// <param name="sortDescriptor">Sort descriptor, to sort result.</param>
        /// <param name="searchWords">Search words. This parameters will be compared with IndexedShareCategory.Indexes using full text search.</param>
        /// <param name="filters">Filter, in addition to searchWords. No index will be used for this parameter.</param>
        /// <param name="additionalCriteria">Additional criteria. Could be personal criteria or security criteria.</param>
        /// <param name="idAttribute">ID attribute to be used... could be the "InDb" attribute that's defined by criterias.</param>
        /// <returns>List of Ids.</returns>
        public static List<int> SearchShareCategoryIds(Context context, SortDescriptor sortDescriptor = null, string[] searchWords = null, IndexedShareCategoryFilters filters = null, ICriteria additionalCriteria = null, Enum idAttribute = null)
        {
            // The search words reach the query twice: through the collection's constructor and
            // through the criteria BTFilter builds from them together with the filters and
            // additional criteria.
            IndexedShareCategoryCollection categories = new IndexedShareCategoryCollection(context, searchWords);
            Criteria criteria = BTFilter.BuildCriteria(searchWords, filters: filters, additionalCriteria: additionalCriteria, indexEntity: IndexedDataEntity.ShareCategory);
            
            // The sort descriptor is assigned before GetIds so that the ids come back in that
            // order.
            categories.SortDescriptor = sortDescriptor;
            return categories.GetIds(idAttribute, criteria);
        }

        /// <summary>
        /// Count share categories from database.
        /// </summary>
        /// <param name="context">Context</param>
        /// <param name="searchWords">Search words. This parameters will be compared with IndexedShareCategory.Indexes using full text search.</param>
        /// <param name="filters">Filter, in addition to searchWords. No index will be used for this parameter.</param>
        /// <param name="additionalCriteria">Additional criteria. Could be personal criteria or security criteria.</param>
        /// <returns>Share category count.</returns>
        public static long CountShareCategories(Context context, string[] searchWords = null, IndexedShareCategoryFilters filters = null, ICriteria additionalCritria = null)
        {
            // Builds the same collection and criteria as the search methods but applies no sort,
            // because only a count is requested.
            IndexedShareCategoryCollection categories = new IndexedShareCategoryCollection(context, searchWords);
            Criteria criteria = BTFilter.BuildCriteria(searchWords, filters: filters, additionalCriteria: additionalCritria, indexEntity: IndexedDataEntity.ShareCategory);

            return categories.QueryCount(criteria);
        }



        /// <summary>
        /// Search share categories from database.
        /// </summary>
        /// <param name="context">Context</param>
        /// <param name="sortDescriptor">Sort descriptor, to sort result.</param>
        /// <param name="searchWords">Search words. This parameters will be compared with IndexedShareCategory.Indexes using full text search.</param>
        /// <param name="filters">Filter, in addition to searchWords. No index will be used for this parameter.</param>
        /// <param name="additionalCriteria">Additional criteria. Could be personal criteria or security criteria.</param>
        /// <param name="attributes">Attributes to be retreived. If null, all attribute will be retreived.</param>
        /// <returns>List of IndexedShareCategory.</returns>
        public static IndexedShareCategoryCollection SearchShareCategories(Context context, SortDescriptor sortDescriptor = null, string[] searchWords = null, IndexedShareCategoryFilters filters = null, ICriteria additionalCriteria = null, Enum[] attributes = null, uint limit = 0, uint offset = 0)
        {
            // Returns null instead of a collection when loading fails, so callers must test for
            // null as well as for an empty result.
            IndexedShareCategoryCollection categories = new IndexedShareCategoryCollection(context, searchWords);
            Criteria criteria = BTFilter.BuildCriteria(searchWords, filters: filters, additionalCriteria: additionalCriteria, indexEntity: IndexedDataEntity.ShareCategory);
            Status status = Status.Success;

            categories.SortDescriptor = sortDescriptor;
            // With no attribute list, Load fetches whole objects; with one, Query fetches only the
            // listed attributes. Offset and limit are passed through unchanged in both cases.
            if (attributes == null)
                status = categories.Load(criteria: criteria, offset: offset, limit: limit);
            else
                status = categories.Query(attributes: attributes, criteria: criteria, offset: offset, limit: limit);

            // Any status other than Success discards the collection, even if it holds partial
            // rows.
            if (status != Status.Success)
                categories = null;

            return categories;
        }

        /// <summary>
        /// Does nothing unless the permission manager reports that this context could read
        /// IndexedShareCategory; in that case the filter collection is left as it was.
        /// </summary>
        public static void SyncFilters(Context context, FilterCollection filters, string[] searchWords = null, ICriteria additionalCriteria = null, bool syncWithSearchWordsOnly = true)
        {
            if (Singleton<PermissionManager>.Instance.CouldHaveAccess(typeof(IndexedShareCategory), BTFeaturePermission.Actions.Read, context))
            {
                DataAccessBase da = new DAIndexedShareCategory(context.Storage);
                // With syncWithSearchWordsOnly true (the default), the current filter values are
                // left out of the criteria. Filter options are then computed from the search words
                // and additional criteria alone. With false, the filters also narrow the rows used
                // for syncing.
                Criteria criteria = BTFilter.BuildCriteria(searchWords, filters: syncWithSearchWordsOnly ? null: filters, additionalCriteria: additionalCriteria, indexEntity: IndexedDataEntity.ShareCategory);

                BTFilter.SyncFilters(typeof(IndexedShareCategory), da, criteria, filters, context);
            }
        }

        /// <summary>
        /// Walks every share category in pages ordered by Id, loads each page's aggregates, and
        /// syncs each category into an IndexedShareCategory. Progress reporting is optional and
        /// skipped when progress is null.
        /// </summary>
        public static void FixIndexedShareCategories(Context context, IJCProgress progress)
        {
            uint chunkSize = 999;

            if (progress != null)
            {
                progress.Reset(CoreStrings.StepAppOptimization);
                // The step message is a fixed French string, while the step title comes from
                // CoreStrings.
                progress.IncrementValue(null, "Mise à jour des catégories d'action indexés..");
            }

            var shareCategories = new ShareCategoryCollection(context);
            long categoriesCount = shareCategories.QueryCount();
            // One extra page is always added. For example, 1000 categories give 1000 / 999 + 1 = 2
            // pages holding 999 and 1 categories, and 1998 categories give 3 pages, the last one
            // empty. With zero categories, one empty page is loaded.
            long iterations = (categoriesCount / chunkSize) + 1;

            if (progress != null)
            {
                // Maximum is the category count and Value grows by one per synced category, so a
                // complete run ends with Value equal to Maximum.
                progress.Value = 0;
                progress.Maximum = categoriesCount;
            }

            for (uint i = 0; i < iterations; i++)
            {
                // Load one chunk of share categories
                ShareCategoryCollection chunkOfShareCategories = new ShareCategoryCollection(context);
                // Sorting by Id ascending gives a stable order, so consecutive offsets produce
                // pages that neither overlap nor skip rows.
                chunkOfShareCategories.SortDescriptor.Add(CorporateEntities.ShareCategory, StandardAttributes.Id, SortOrder.Ascending, SortNullOptions.Default);
                // The offset is i * 999 with the limit equal to the page size; i and chunkSize are
                // uint, so the offset is computed in uint.
                chunkOfShareCategories.Load(i * chunkSize, chunkSize);

                // Load aggregates
                ShareCategoryAggregateCollection aggregates = chunkOfShareCategories.LoadAggregates();
                // Aggregates are attached to the page's categories before the loop, so SyncFrom
                // works on categories that carry them.
                chunkOfShareCategories.AssignAggregates(aggregates);

                // Create Or Sync indexed share categories from share categories.
                foreach (ShareCategory category in chunkOfShareCategories)
                {
                    // When the creator returns null for this category id, a fresh
                    // IndexedShareCategory is used, so each loaded category still goes through
                    // SyncFrom.
                    IndexedShareCategory indexedShareCategory = Singleton<IndexedShareCategoryCreator>.Instance.Create(category.Id, context);
                    if (indexedShareCategory == null)
                        indexedShareCategory = new IndexedShareCategory(context);

                    // Sync indexed shareCategory
                    indexedShareCategory.SyncFrom(category);

                    // Update progress
                    if (progress != null)
                        progress.Value++;
                }
            }
        }

        // Check if share category is active and not closed.
        public static bool HasActiveShareCategory(CorporationInfo corpoRef)
        {
            return HasActiveShareCategory(corpoRef.Context, corpoRef.Id);
        }

        // Check if share category is active and not closed.
        public static bool HasActiveShareCategory(Context context, int corpoRefId)
        {
            // A category counts as open when its End is null; the result is true when the
            // corporation has at least one.
            ShareCategoryCollection categories = new ShareCategoryCollection(context);
            Criteria criteriaCatgCorpo = new Criteria();

            criteriaCatgCorpo.Add(new Criterion(CorporateEntities.ShareCategory, ShareCategoryAttributes.CorporationId, corpoRefId, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
            criteriaCatgCorpo.Add(new Criterion(CorporateEntities.ShareCategory, LifetimeAttributes.End, null, Criterion.Operators.IsNull), Criteria.LogicalOperartors.And);

            return categories.QueryCount(criteriaCatgCorpo) > 0;
        }

        /// <summary>
        /// Returns the most recent End among the corporation's closed categories, or null when none
        /// is closed.
        /// </summary>
        public static DateTime? LastClosedShareCategory(CorporationInfo corpoRef)
        {
            return LastClosedShareCategory(corpoRef.Context, corpoRef.Id);
        }

        public static DateTime? LastClosedShareCategory(Context context, int corpoRefId)
        {
            ShareCategoryCollection categories = new ShareCategoryCollection(context);
            Criteria criteriaCatgCorpo = new Criteria();

            criteriaCatgCorpo.Add(new Criterion(CorporateEntities.ShareCategory, ShareCategoryAttributes.CorporationId, corpoRefId, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
            criteriaCatgCorpo.Add(new Criterion(CorporateEntities.ShareCategory, LifetimeAttributes.End, null, Criterion.Operators.IsNotNull), Criteria.LogicalOperartors.And);
            // Sorting by End descending and loading at offset 0 with limit 1 fetches only the
            // category that closed last.
            categories.SortDescriptor.Add(CorporateEntities.ShareCategory, LifetimeAttributes.End, SortOrder.Descending);

            categories.Load(criteriaCatgCorpo, 0, 1);

            // The criteria require End to be set, so a found row yields a value; null comes back
            // only when nothing matched.
            if (categories.Any())
                return categories.First().End;
            else
                return null;
        }

        // Check if an available category exist to be use with the import (capital actions)
        public static bool HasAvailableImportShareCategory(CorporationInfo corpoRef)
        {
            return HasAvailableImportShareCategory(corpoRef.Context, corpoRef.Id);
        }

        // Check if an available category exist to be use with the import (capital actions)
        public static bool HasAvailableImportShareCategory(Context context, int corpoRefId)
        {
            ShareCategoryCollection categories = new ShareCategoryCollection(context);
            Criteria criteriaCatgCorpo = new Criteria();

            // Uses NotEqual on the corporation id, so this counts open categories belonging to
            // corporations other than corpoRefId.
            criteriaCatgCorpo.Add(new Criterion(CorporateEntities.ShareCategory, ShareCategoryAttributes.CorporationId, corpoRefId, Criterion.Operators.NotEqual), Criteria.LogicalOperartors.And);
            criteriaCatgCorpo.Add(new Criterion(CorporateEntities.ShareCategory, LifetimeAttributes.End, null, Criterion.Operators.IsNull), Criteria.LogicalOperartors.And);

            return categories.QueryCount(criteriaCatgCorpo) > 0;
        }

        /// <summary>
        /// Returns the share quantity held in one category at the transaction's date, taken from a
        /// shareholder report. Returns 0 when the transaction has no date, no account is chosen,
        /// the account has no category, or the report has no entry for that category.
        /// </summary>
        public static decimal GetCapitalShareTotal(ShareTransaction trans, ShareCategory conversionCibledCategory = null)
        {
            List<int> typeLoad = BTShareTransaction.CapitalActionCibledOperation();
            if (trans.Date.HasValue)
            {
                ShareAccount creditAccount = trans.CreditAccount;

                // A conversion reads from the debit side by default. It switches to the credit
                // side only when a target category is given, the credit account belongs to it and
                // the debit account does not. For example, converting category 3 into category 5
                // with a target of 5 reads category 5; with a target of 3 or null it reads
                // category 3.
                if (trans.IsConversion())
                {
                    creditAccount = trans.DebitAccount;
                    if (conversionCibledCategory != null)
                    {
                        if (trans.DebitAccount.CategoryId != conversionCibledCategory.Id && trans.CreditAccount.CategoryId == conversionCibledCategory.Id)
                            creditAccount = trans.CreditAccount;
                    }
                }

                // IF we have a credit account..
                if (creditAccount != null)
                {
                    ShareCategory correspondingCateg = creditAccount.Category;
                    if (correspondingCateg != null)
                    {
                        // The report is built for the transaction's corporation and limited to the
                        // capital operation types, then queried for the date and the single
                        // category id.
                        ShareholderReportGenerator shrg = new ShareholderReportGenerator(trans.Corporation, typeLoad);
                        ShareholderReportGenerator.SharePerCategoryPerShareholderReport report = shrg.GetSharesPerCategoryPerShareholder(trans.Date, true, correspondingCateg.Id);

                        // An empty report gives 0 before the category is looked up.
                        if (report.SharePerCategoryTotalQuantity.Count == 0)
                            return 0;

                        // Only the entry keyed on the chosen category id is used; quantities for
                        // other categories are ignored.
                        IEnumerable<KeyValuePair<int, decimal>> shareByCatg = report.SharePerCategoryTotalQuantity.Where((x) => { return x.Key == correspondingCateg.Id; });

                        if (shareByCatg.Count() <= 0)
                            return 0;

                        return shareByCatg.First().Value;
                    }
                }
            }

            return 0;
        }

        /// <summary>
        /// Accumulates a capital amount by walking, in date order, the capital transactions up to
        /// the main transaction's date that touch any account of the main transaction's credit
        /// category. Modifications and conversions out of the category reset the running total, and
        /// purchases subtract from it. Other capital operations and conversions into the category
        /// add to it.
        /// </summary>
        public static decimal GetCapitalSharesTotalAmount(ShareTransaction mainTransaction, List<ShareTransaction> loadedTransactions = null)
        {
            var context = mainTransaction.Context;
            List<int> typeLoad = BTShareTransaction.CapitalActionCibledOperation();
            decimal amountTotal = 0;
            ShareAccount affectedAccount = mainTransaction.CreditAccount;
            // When loadedTransactions is null the transactions come from the database; otherwise
            // they are filtered from that list, which is how the recursive call below avoids
            // another query.
            var trans = GetCapitalTransactions(mainTransaction, affectedAccount, typeLoad, loadedTransactions);
            // Every transaction walked, whatever branch it takes, is appended to this list after
            // it is processed. A recursive call therefore sees only the transactions before the
            // current one.
            var loadedCapitals = new List<ShareTransaction>();

            // A capital modification replaces the running total with the quantity held times
            // ConsiderationPerShare. For example, 1000 shares at 2.50 set the total to 2500,
            // whatever came before. Without a per-share consideration, the total is left
            // unchanged.
            foreach (ShareTransaction transaction in trans)
            {
                // Process mod action first.
                if (transaction.IsCapitalActionMod())
                {
                    // Amount = Nb Shares * ConsPerShares
                    if (transaction.ConsiderationPerShare.HasValue)
                        amountTotal = GetCapitalShareTotal(transaction) * transaction.ConsiderationPerShare.GetValueOrDefault(0);
                }
                else if (typeLoad.Any((x) => { return x == (int)transaction.Operation; }))
                {
                    // Process conversion ignoring conversion brings shares.
                    if (transaction.IsConversion())
                    {
                        // For a conversion whose debit account is in the affected category and has
                        // a non-zero CorpoActorId, the amount is redistributed. The total so far
                        // is recomputed from the transactions already processed, spread over the
                        // shares held plus those debited, and kept only for the shares that
                        // remain.
                        var debitAccount = transaction.DebitAccount;
                        var creditAccount = transaction.CreditAccount;
                        // The debit account is the target when its category matches the affected
                        // account's category; otherwise the credit account is.
                        var targetAccount = debitAccount.CategoryId == affectedAccount.CategoryId ? debitAccount : creditAccount;
                        decimal transactionCredPerShareConsideration = transaction.ConsiderationPerShare.GetValueOrDefault(0);

                        decimal nbAction;
                        nbAction = 0;

                        decimal temp;
                        temp = 0;

                        // Special case If debitAccount is conversion target
                        if (debitAccount == targetAccount && debitAccount.CorpoActorId != 0)
                        {
                            // On récupère le total actions?
                            decimal dCRTot = GetCapitalSharesTotalAmount(mainTransaction, loadedCapitals);

                            // On calcule lactionShares de la conversion
                            // Action = nb actions transférées / Sommes Shares Cat 3
                            decimal dNShare = transaction.DebitedQuantity;
                            // Example: a recomputed total of 10000, 800 shares held and 200
                            // debited give 1000 shares. That is 10 per share, 800 remaining
                            // shares, and a new total of 8000.
                            decimal nShareTot = GetCapitalShareTotal(transaction) + dNShare;
                            // If there are no shares at all, the per-share value is 0 instead of
                            // dividing by zero, and the total becomes 0.
                            decimal perShare = nShareTot > 0 ? dCRTot / nShareTot : 0;

                            nbAction = nShareTot - dNShare;
                            temp = perShare * nbAction;

                            // This assignment replaces the running total rather than adding to it.
                            amountTotal = temp;
                        }
                        else
                        {
                            // In every other conversion case, the credited quantity is valued at
                            // the transaction's per-share consideration, which counts as 0 when
                            // missing. For example, 300 shares at 4 add 1200.
                            nbAction = transaction.CreditedQuantity;

                            temp = transactionCredPerShareConsideration * nbAction;
                            amountTotal += temp;
                        }
                    }
                    else if (transaction.IsPurchase())
                    {
                        // A purchase lowers the total by its total consideration; a missing
                        // consideration subtracts 0.
                        amountTotal -= transaction.TotalConsideration.GetValueOrDefault(0);
                    }
                    else
                    {
                        // Any other capital operation adds its total consideration only when one
                        // is set.
                        if (transaction.TotalConsideration.HasValue)
                            amountTotal += transaction.TotalConsideration.Value;
                    }
                }

                // Keep Tracks Of JCBS
                loadedCapitals.Add(transaction);
            }

            return amountTotal;
        }

        /// <summary>
        /// Returns null when the main transaction's operation is not a paying operation. Otherwise
        /// it sums unpaid amounts, total consideration minus total paid, over paying transactions
        /// credited to the same account up to the main transaction's date.
        /// </summary>
        public static decimal? GetUnpaidSharesTotalAmount(ShareTransaction mainTransaction, bool includeMainTransaction = false)
        {
            int[] payableActions = BTShareTransaction.PayingOperations;

            // If the actual transaction has no amount.. We don't need to continue.
            if (!payableActions.Contains((int)mainTransaction.Operation))
                return null;

            var context = mainTransaction.Context;
            decimal totalShareCons = 0;
            ShareAccount affectedAccount = mainTransaction.CreditAccount;
            var date = mainTransaction.Date;
            ShareTransactionCollection transListForSum = new ShareTransactionCollection(context);
            Criteria criteria = new Criteria();

            // The main transaction is excluded at query level unless includeMainTransaction is
            // true; the id check below cannot bring it back.
            if (!includeMainTransaction)
                criteria.Add(new Criterion(CorporateEntities.ShareTransaction, StandardAttributes.Id, mainTransaction.Id, Criterion.Operators.NotEqual), Criteria.LogicalOperartors.And);
            
            // Date, credit account and operation type are all required, so only paying
            // transactions on this account dated on or before the main one are loaded.
            criteria.Add(new Criterion(CorporateEntities.ShareTransaction, ShareTransactionAttributes.Date, date, Criterion.Operators.LessThanOrEqual), Criteria.LogicalOperartors.And);
            criteria.Add(new Criterion(CorporateEntities.ShareTransaction, ShareTransactionAttributes.CreditAccountId, affectedAccount.Id, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
            criteria.Add(new Criterion(CorporateEntities.ShareTransaction, ShareTransactionAttributes.Operation, payableActions, Criterion.Operators.In), Criteria.LogicalOperartors.And);

            transListForSum.Load(criteria);

            foreach (ShareTransaction trans in transListForSum)
            {
                decimal? transUnpaidPersonePaid = trans.TotalConsideration;
                // A transaction counts when its consideration is set and it is either strictly
                // earlier than the main one or has an id no greater than the main id. For example,
                // with main id 50, same-day transactions 48 and 52 give 48 counted and 52 skipped.
                // Earlier-day transactions count whatever their id.
                DateTime? transDate = trans.Date;
                
                // Need to process everything if the date is the same.
                if (transUnpaidPersonePaid.HasValue && (((transDate.HasValue && date.HasValue) && (transDate.Value < date.Value)) || 
                        trans.Id <= mainTransaction.Id))
                {
                    // Each counted transaction adds what is still owed; a consideration of 1000
                    // with 400 paid adds 600.
                    totalShareCons += (transUnpaidPersonePaid.Value - trans.TotalPaid);
                }
            }

            return totalShareCons;
        }

        /// <summary>
        /// Returns the transactions of the given operation types, dated on or before trans, that
        /// credit or debit any account of accountWhereTheAmountIs's category, sorted by date
        /// ascending. The result is empty when the account load fails or the category has no
        /// accounts.
        /// </summary>
        private static List<ShareTransaction> GetCapitalTransactions(ShareTransaction trans, ShareAccount accountWhereTheAmountIs, List<int> operationTypes, List<ShareTransaction> loadedTransactions = null)
        {
            Criteria criteria = new Criteria();
            List<ShareTransaction> loadedCapitals = new List<ShareTransaction>();
            ShareAccountCollection accounts = new ShareAccountCollection(trans.Context);

            if (accounts.Load(new Criterion(CorporateEntities.ShareAccount, ShareAccountAttributes.ShareCategoryId, accountWhereTheAmountIs.CategoryId, Criterion.Operators.Equal)) == Status.Success)
            {
                // The category's account ids drive both branches, so both the query and the
                // in-memory filter select on the category, not on the single account.
                List<int> accountItds = accounts.Select((ShareAccount x) => { return x.Id; }).ToList();

                if (loadedTransactions == null)
                {
                    if (accountItds.Count() > 0)
                    {
                        ShareTransactionCollection capitals = new ShareTransactionCollection(trans.Context);

                        // Database results are sorted by date so that callers process transactions
                        // in time order.
                        capitals.SortDescriptor.Add(CorporateEntities.ShareTransaction, ShareTransactionAttributes.Date, SortOrder.Ascending, SortNullOptions.Default);

                        criteria = new Criteria();
                        // Only the database branch also restricts by the transaction's
                        // corporation; the in-memory branch relies on the list it is given.
                        criteria.Add(new Criterion(CorporateEntities.ShareTransaction, ShareTransactionAttributes.CorporationId, trans.CorporationId, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
                        criteria.Add(new Criterion(CorporateEntities.ShareTransaction, ShareTransactionAttributes.Operation, operationTypes.ToArray(), Criterion.Operators.In), Criteria.LogicalOperartors.And);
                        criteria.Add(new Criterion(CorporateEntities.ShareTransaction, ShareTransactionAttributes.Date, trans.Date, Criterion.Operators.LessThanOrEqual), Criteria.LogicalOperartors.And);

                        Criteria accountCri = new Criteria();
                        accountCri.Add(new Criterion(CorporateEntities.ShareTransaction, ShareTransactionAttributes.CreditAccountId, accountItds.ToArray(), Criterion.Operators.In), Criteria.LogicalOperartors.And);
                        // Credit and debit conditions are joined by OR inside their own group,
                        // which is then ANDed with the rest. The OR therefore cannot widen the
                        // corporation, operation or date conditions.
                        accountCri.Add(new Criterion(CorporateEntities.ShareTransaction, ShareTransactionAttributes.DebitAccountId, accountItds.ToArray(), Criterion.Operators.In), Criteria.LogicalOperartors.Or);
                        criteria.Add(accountCri, Criteria.LogicalOperartors.And);

                        if (capitals.Load(criteria) == Status.Success)
                            loadedCapitals = capitals.ToList();
                    }
                }
                else
                {
                    if (accountItds.Count() > 0)
                    {
                        loadedCapitals = loadedTransactions.Where((ShareTransaction x) =>
                        {
                            if (operationTypes.Contains((int)x.Operation) && (accountItds.Contains(x.CreditAccountId) || accountItds.Contains(x.DebitAccountId)))
                            {
                                DateTime? enumerableDate = x.Date;
                                DateTime? parentDate = trans.Date;

                                // In memory, a transaction without a date, or any transaction when
                                // trans has no date, is dropped rather than compared.
                                if (!(enumerableDate.HasValue && parentDate.HasValue))
                                    return false;

                                return (enumerableDate.Value <= parentDate.Value);
                            }
                            else
                                return false;
                        }).OrderBy(
                        (ShareTransaction x) =>
                        {
                            // OrderBy is a stable sort, so transactions with equal dates keep
                            // their order from the given list.
                            return x.Date;
                        }).ToList();
                    }
                }
            }

            return loadedCapitals;
        }
        
        /// <summary>
        /// Returns the ids of all accounts in the category, using the same account lookup as
        /// GetCapitalTransactions; a category with no accounts gives an empty list.
        /// </summary>
        public static List<int> GetAccountIdsFromCategoryId(int categoryId, Context context)
        {
            ShareAccountCollection accounts = new ShareAccountCollection(context);
            accounts.Load(new Criterion(CorporateEntities.ShareAccount, ShareAccountAttributes.ShareCategoryId, categoryId, Criterion.Operators.Equal));

            return accounts.Select((ShareAccount x) => { return x.Id; }).ToList();
        }
    }
}
