/*
 * Provides static general-ledger helpers for searching transactions, classifying and looking up
 * accounts, computing fiscal periods, creating deposits, voiding transactions and checking
 * conciliations. Search methods turn search words, filter collections and extra criteria into one
 * Criteria through BuildCriteria, then run it against the indexed transaction table. Void checks
 * combine permissions, the allowed date range from GetAllowedTransactionDate, conciliation locks
 * and tax-report locks before VoidTransaction changes anything. Writes that touch several objects,
 * such as deposits and voids, run inside context.Storage.Transaction, and each step returns its
 * failure Status at once. Account-number ranges in GetCategoryFromNumber and
 * GetNumberMinMaxForCategory mirror each other and must be changed together.
 */
using OBVATO.Classes;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.MetaData;
using OBVATO.Core.Storage;
using OBVATO.Core.Types;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Helpers;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace OBVATO.Core.BusinessTools.Ledger
{
    /// <summary>
    /// Holds no fields of its own; the only shared state it uses is the JCCache entry in
    /// GetSystemAccountId, so every call otherwise reads fresh data through the given Context.
    /// </summary>
    public static class BTGL
    {
        /// <summary>
        /// Builds a transaction-type filter that splits trust from non-trust transactions: the same
        /// three trust types are matched with In when isTrust is set and with NotIn otherwise, so
        /// both lists must stay identical. Any preCriteria is added first, and a non-null Criteria
        /// is always returned.
        /// </summary>
        public static ICriteria GetGLTransactionPresetCriteria(ICriteria preCriteria, bool isTrust)
        {
            Criteria criteria = new Criteria();
            if (preCriteria != null)
                criteria.Add(preCriteria);

            if (isTrust)
            {
                GLTransactionType[] source = new GLTransactionType[]
                {
                    GLTransactionType.Trust_Deposit,
                    GLTransactionType.Trust_Withdraw,
                    GLTransactionType.Trust_Advance
                };

                // The enum values are cast to int because the TransType criterion is given an int
                // array.
                criteria.Add(new Criterion(IndexedDataEntity.GLTransaction, IndexedGLTransactionAttributes.TransType, source.Cast<int>().ToArray(), Criterion.Operators.In));
            }
            else
            {
                GLTransactionType[] source = new GLTransactionType[]
                {
                    GLTransactionType.Trust_Deposit,
                    GLTransactionType.Trust_Withdraw,
                    GLTransactionType.Trust_Advance
                };

                criteria.Add(new Criterion(IndexedDataEntity.GLTransaction, IndexedGLTransactionAttributes.TransType, source.Cast<int>().ToArray(), Criterion.Operators.NotIn));
            }

            return criteria;
        }

        /// <summary>
        /// Returns null, not an empty collection, when the query or load does not return Success,
        /// so callers must check for null. Passing attributes runs a Query limited to those
        /// attributes; without them the full Load runs. Note that the callee takes offset before
        /// limit.
        /// </summary>
        public static IndexedGLTransactionCollection SearchGLTransactions(Context context, SortDescriptor sortDescriptor = null, string[] searchWords = null, FilterCollection filters = null, ICriteria additionalCriteria = null, Enum[] attributes = null, uint limit = 0U, uint offset = 0U)
        {
            IndexedGLTransactionCollection transactionCollection = new IndexedGLTransactionCollection(context, searchWords);
            Criteria criteria = BuildCriteria(searchWords, filters, additionalCriteria);
            transactionCollection.SortDescriptor = sortDescriptor;
            Status status = Status.Success;
            status = attributes != null ? transactionCollection.Query(attributes, criteria, offset, limit) : transactionCollection.Load((ICriteria)criteria, offset, limit);
            if (status != Status.Success)
                return null;

            return transactionCollection;
        }

        /// <summary>
        /// Uses the same criteria as SearchGLTransactions but only asks the collection for ids,
        /// read from idAttribute.
        /// </summary>
        public static List<int> SearchGLTransactionIds(Context context, SortDescriptor sortDescriptor = null, string[] searchWords = null, FilterCollection filters = null, ICriteria additionalCriteria = null, Enum idAttribute = null)
        {
            IndexedGLTransactionCollection transactionCollection = new IndexedGLTransactionCollection(context, searchWords);
            Criteria criteria = BuildCriteria(searchWords, filters, additionalCriteria);
            transactionCollection.SortDescriptor = sortDescriptor;
            return transactionCollection.GetIds(idAttribute, criteria, false);
        }

        /// <summary>
        /// Counts with the same criteria as SearchGLTransactions; a null result from BuildCriteria
        /// is passed straight to QueryCount.
        /// </summary>
        public static long CountGLTransactions(Context context, string[] searchWords = null, FilterCollection filters = null, ICriteria additionalCritria = null)
        {
            IndexedGLTransactionCollection transactionCollection = new IndexedGLTransactionCollection(context, searchWords);
            Criteria criterias = BuildCriteria(searchWords, filters, additionalCritria);
            return transactionCollection.QueryCount(criterias);
        }

        public static IndexedGLTransactionFilters CreateFilters(Context context)
        {
            IndexedGLTransactionFilters transactionFilters = new IndexedGLTransactionFilters(context);
            transactionFilters.Initialize(true);
            return transactionFilters;
        }

        /// <summary>
        /// Does nothing when the permission manager says the user could not have access to indexed
        /// GL transactions. When syncWithSearchWordsOnly is true the filters are left out of the
        /// criteria used to compute values, but are still the collection that BTFilter.SyncFilters
        /// updates.
        /// </summary>
        public static void SyncFilters(Context context, FilterCollection filters, string[] searchWords = null, ICriteria additionalCriteria = null, bool syncWithSearchWordsOnly = true)
        {
            if (!Singleton<PermissionManager>.Instance.CouldHaveAccess(typeof(IndexedGLTransaction), 1, context))
                return;

            DataAccessBase dataAccess = new DAIndexedGLTransaction(context.Storage);
            Criteria filterCriteria = BuildCriteria(searchWords, syncWithSearchWordsOnly ? null : filters, additionalCriteria);
            BTFilter.SyncFilters(typeof(IndexedGLTransaction), dataAccess, (ICriteria)filterCriteria, filters, context);
        }

        /// <summary>
        /// Each non-blank search word becomes its own sub-criteria with a Similar match on the
        /// search string, so ["smith", " ", "2023"] yields two sub-criteria and the blank word is
        /// skipped. Returns null rather than an empty Criteria when no word, filter or extra
        /// criteria was added, and callers pass that null on.
        /// </summary>
        public static Criteria BuildCriteria(string[] searchWords, FilterCollection filters, ICriteria additionalCritria)
        {
            Criteria criteria = new Criteria();
            if (searchWords != null)
            {
                foreach (string str in searchWords.Where(x => !string.IsNullOrWhiteSpace(x)))
                {
                    Criteria subcriteria = new Criteria();
                    subcriteria.Add(new Criterion(IndexedDataEntity.GLTransaction, StandardIndexedAttributes.SearchString, str, Criterion.Operators.Similar), Criteria.LogicalOperartors.And);
                    criteria.Add(subcriteria);
                }
            }
            if (filters != null)
                criteria.Add(filters.ToCriteria());
            if (additionalCritria != null)
                criteria.Add(additionalCritria);
            if (!criteria.IsEmpty)
                return criteria;

            return null;
        }

        /// <summary>
        /// Compares the number case-insensitively, so "JE-10" and "je-10" count as the same
        /// existing number.
        /// </summary>
        public static bool TransactionNumberExists(Context context, string number)
        {
            GLTransactionCollection transactionCollection = new GLTransactionCollection(context);
            return transactionCollection.QueryCount(new Criterion(LedgerEntity.GLTransaction, GLTransactionAttributes.Number, number, Criterion.Operators.EqualIgnoreCase)) > 0L;
        }

        /// <summary>
        /// Falls back to an empty DateRange when the ledger module is not found, so callers must
        /// handle null Start and End.
        /// </summary>
        public static DateRange CurrentFiscalYear(Context context)
        {
            LedgerModule ledgerModule = LedgerModule.GetLedgerModule(context);
            if (ledgerModule != null)
                return ledgerModule.GetCurrentFiscalYear();

            return new DateRange();
        }

        /// <summary>
        /// Returns the start of the fiscal year that contains forDate. A date inside the current
        /// year or after its end yields the current start. Otherwise the history is searched;
        /// failing that, years are stepped back from the earliest known start. Example: earliest
        /// known start 2022-04-01 and forDate 2021-05-01 gives 2021-04-01. Without forDate or a
        /// complete current year, the current start is returned, or 1000-01-01 when it is null.
        /// </summary>
        public static DateTime GetFiscalYearStart(Context context, DateTime? forDate = null)
        {
            DateRange currentFiscalYear = CurrentFiscalYear(context);
            if (forDate.HasValue && currentFiscalYear.Start.HasValue && currentFiscalYear.End.HasValue)
            {
                if (currentFiscalYear.Include(forDate, true) || forDate.Value > currentFiscalYear.End.Value)
                    return currentFiscalYear.Start.Value;

                // Tracks the earliest start seen so far, beginning with the current year, so the
                // year-stepping below starts from the oldest known boundary.
                DateTime dateTime2 = currentFiscalYear.Start.Value;
                using (List<DateRange>.Enumerator enumerator = LedgerModule.GetLedgerModule(context).GetFiscalYearHistory().GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        DateRange current = enumerator.Current;
                        // A history range that includes the date wins at once; a matching range
                        // with no Start yields the 1000-01-01 fallback.
                        if (current.Include(forDate, true))
                            return current.Start ?? new DateTime(1000, 1, 1);
                        if (current.Start.HasValue && current.Start.Value < dateTime2)
                            dateTime2 = current.Start.Value;
                    }
                }

                DateTime dateTime3 = dateTime2;
                // Moves back one calendar year at a time until the candidate is on or before
                // forDate, keeping the month and day of the earliest known start.
                while (dateTime3 > forDate)
                    dateTime3 = dateTime3.AddYears(-1);

                // Only the local copy of the range is changed; its Start is read back as the
                // result below.
                currentFiscalYear.Start = new DateTime?(dateTime3);
            }
            return currentFiscalYear.Start ?? new DateTime(1000, 1, 1);
        }

        /// <summary>
        /// Returns an open-ended range (no End) whose Start is the earliest date a transaction may
        /// use; with no ledger module it returns an empty range.
        /// </summary>
        public static DateRange GetAllowedTransactionDate(Context context, bool useExtendedPermission = false)
        {
            LedgerModule ledgerModule = LedgerModule.GetLedgerModule(context);
            if (ledgerModule == null)
                return new DateRange();

            DateRange currentFiscalYear = ledgerModule.GetCurrentFiscalYear();
            DateTime? conversionDate = ledgerModule.GetConversionDate();
            DateTime? nullable1 = ledgerModule.GetPeriodClosed();
            DateTime? start = currentFiscalYear.Start;
            // With the extended permission requested and granted, the start becomes the conversion
            // date alone, ignoring the fiscal year and the closed period; a null conversion date
            // leaves the start null.
            if (useExtendedPermission && Singleton<PermissionManager>.Instance.HasAccess(-1349, 1, context))
            {
                start = conversionDate;
            }
            else
            {
                // Otherwise the start is combined with the conversion date and the day after the
                // closed period through GetNewest. Example: closed period 2023-12-31 gives the
                // candidate 2024-01-01.
                if (conversionDate.HasValue)
                    start = start.GetNewest(conversionDate);
                if (nullable1.HasValue)
                    start = start.GetNewest(new DateTime?(nullable1.Value.AddDays(1.0)));
            }
            return new DateRange(start, new DateTime?());
        }

        /// <summary>
        /// Maps a numeric account number to its category by thousand range: "1500" gives Asset,
        /// "6999" gives Trust, and only exactly 7000 gives UndepositedTrust. Numbers outside the
        /// ranges, such as "7001" or "850", and text that int.TryParse rejects give NotDefined.
        /// </summary>
        public static GLAccountCategory GetCategoryFromNumber(string accountNumber)
        {
            GLAccountCategory accountCategory = GLAccountCategory.NotDefined;
            int result;
            if (int.TryParse(accountNumber, out result))
            {
                if (result >= 1000 && result <= 1999)
                    accountCategory = GLAccountCategory.Asset;
                else if (result >= 2000 && result <= 2999)
                    accountCategory = GLAccountCategory.Liability;
                else if (result >= 3000 && result <= 3999)
                    accountCategory = GLAccountCategory.Equity;
                else if (result >= 4000 && result <= 4999)
                    accountCategory = GLAccountCategory.Revenue;
                else if (result >= 5000 && result <= 5999)
                    accountCategory = GLAccountCategory.Expense;
                else if (result >= 6000 && result <= 6999)
                    accountCategory = GLAccountCategory.Trust;
                else if (result == 7000)
                    accountCategory = GLAccountCategory.UndepositedTrust;
            }
            return accountCategory;
        }

        /// <summary>
        /// Asset, Expense and Trust accounts carry debit balances; Liability, Equity and Revenue
        /// carry credit balances. UndepositedTrust and NotDefined fall through to Default, which
        /// GetNormalizedAmount treats like Debit.
        /// </summary>
        public static GLBalanceKind GetCategoryBalanceKind(GLAccountCategory categ)
        {
            switch (categ)
            {
                case GLAccountCategory.Asset:
                case GLAccountCategory.Expense:
                case GLAccountCategory.Trust:
                    return GLBalanceKind.Debit;
                default:
                    if (categ == GLAccountCategory.Liability || categ == GLAccountCategory.Equity || categ == GLAccountCategory.Revenue)
                        return GLBalanceKind.Credit;
                    return GLBalanceKind.Default;
            }
        }

        public static GLBalanceKind GetAccountBalanceKind(GLAccount account)
        {
            return GetCategoryBalanceKind(account.Category);
        }

        /// <summary>
        /// Matches the number exactly with Equal, unlike GetSimilarAccount, and returns null
        /// whenever Load does not return Success.
        /// </summary>
        public static GLAccount GetAccount(string number, Context context)
        {
            GLAccount glAccount = new GLAccount(context);
            Criterion criteria = new Criterion(LedgerEntity.GLAccount, GLAccountAttributes.Number, number, Criterion.Operators.Equal);
            if (glAccount.Load((ICriteria)criteria) != Status.Success)
                glAccount = null;
            return glAccount;
        }

        /// <summary>
        /// Same as GetAccount but looks the account up by Id; returns null when Load fails.
        /// </summary>
        public static GLAccount GetAccountById(int Id, Context context)
        {
            GLAccount glAccount = new GLAccount(context);
            Criterion criteria = new Criterion(LedgerEntity.GLAccount, StandardAttributes.Id, Id, Criterion.Operators.Equal);
            if (glAccount.Load((ICriteria)criteria) != Status.Success)
                glAccount = null;
            return glAccount;
        }

        /// <summary>
        /// Relies on the undeposited-trust account carrying number 7000, the single number
        /// GetCategoryFromNumber maps to UndepositedTrust.
        /// </summary>
        public static GLAccount GetUndepositedTrustAccount(Context context)
        {
            return GetAccount("7000", context);
        }

        /// <summary>
        /// Every given condition is And-ed: a Like match on the number, category and sub-category
        /// lists, exclusion of Trust when includeThrusts is false, and the inactive flag when
        /// isInactive has a value. A null isInactive keeps both active and inactive accounts, and
        /// with no condition at all every account is loaded.
        /// </summary>
        public static GLAccountCollection GetSimilarAccount(Context context, string number, GLAccountCategory[] categories, GLAccountSubCategory[] subCategories, bool includeThrusts = true, bool? isInactive = null)
        {
            GLAccountCollection accountCollection = new GLAccountCollection(context);
            Criteria filter = new Criteria();
            if (!string.IsNullOrEmpty(number))
                filter.Add(new Criterion(LedgerEntity.GLAccount, GLAccountAttributes.Number, number, Criterion.Operators.Like), Criteria.LogicalOperartors.And);
            if (categories != null)
                filter.Add(new Criterion(LedgerEntity.GLAccount, GLAccountAttributes.Category, categories.Cast<int>().ToArray<int>(), Criterion.Operators.In), Criteria.LogicalOperartors.And);
            if (subCategories != null)
                filter.Add(new Criterion(LedgerEntity.GLAccount, GLAccountAttributes.SubCategory, subCategories.Cast<int>().ToArray<int>(), Criterion.Operators.In), Criteria.LogicalOperartors.And);
            if (!includeThrusts)
                filter.Add(new Criterion(LedgerEntity.GLAccount, GLAccountAttributes.Category, GLAccountCategory.Trust, Criterion.Operators.NotEqual), Criteria.LogicalOperartors.And);
            if (isInactive.HasValue)
                filter.Add(new Criterion(LedgerEntity.GLAccount, GLAccountAttributes.IsInactive, isInactive, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
            if (filter.IsEmpty)
                accountCollection.Load();
            else
                accountCollection.Load((ICriteria)filter);

            return accountCollection;
        }

        /// <summary>
        /// Reads the system-account mapping through JCCache, keyed by context and the info-bureau
        /// id, so repeated calls skip the query. A null infoBureauId becomes 0 in the key, so null
        /// and 0 share a cache entry. Returns 0 when no mapping has the systemId or its AccountId
        /// is null, and callers treat 0 as missing.
        /// </summary>
        public static int GetSystemAccountId(Context context, int systemId, int? infoBureauId = null)
        {
            string key = Singleton<JCCache>.Instance.ComputeKey(typeof(SystemAccountCollection), (object)("BTGL.GetSystemAccountId" + infoBureauId.GetValueOrDefault().ToString()), context, "");
            SystemAccount systemAccount = (Singleton<JCCache>.Instance.AddOrGetExisting<SystemAccountCollection>(key, 1.0, () => BTInfoBureau.GetSystemAccounts(context, infoBureauId))).FirstOrDefault<SystemAccount>((Func<SystemAccount, bool>)(x => x.SystemId == systemId));
            if (systemAccount == null)
                return 0;

            return systemAccount.AccountId ?? 0;
        }

        /// <summary>
        /// Queries storage directly, without the cache, for every account id mapped to systemId,
        /// skipping mappings whose AccountId is null.
        /// </summary>
        public static int[] GetAllSystemAccountIds(Context context, int systemId)
        {
            SystemAccountCollection systemAccountCollection = new SystemAccountCollection(context);
            Criteria filter = new Criteria();
            filter.Add(new Criterion(LedgerEntity.SystemAccount, SystemAccountAttributes.SystemId, systemId, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
            filter.Add(new Criterion(LedgerEntity.SystemAccount, SystemAccountAttributes.AccountId, (object)null, Criterion.Operators.IsNotNull), Criteria.LogicalOperartors.And);
            return systemAccountCollection.GetIds(SystemAccountAttributes.AccountId, filter, true).ToArray();
        }

        /// <summary>
        /// Load runs only when at least one id exists; otherwise the list is built from the
        /// collection as constructed, without a query.
        /// </summary>
        public static IEnumerable<GLAccount> GetAllSystemAccount(Context context, int systemId)
        {
            GLAccountCollection glAccountCollection = new GLAccountCollection(context);
            int[] ids = GetAllSystemAccountIds(context, systemId);
            if (ids.Any() == true)
                glAccountCollection.Load(new Criterion(LedgerEntity.GLAccount, StandardAttributes.Id, ids.ToArray(), Criterion.Operators.In));

            return glAccountCollection.ToList();
        }

        /// <summary>
        /// Resolves the account id through the cached mapping and builds the account with
        /// GLAccountCachedCreator; returns null when no positive id is mapped.
        /// </summary>
        public static GLAccount GetSystemAccount(Context context, int systemId, int? infoBureauId = null)
        {
            int systemAccountId = GetSystemAccountId(context, systemId, infoBureauId);
            if (systemAccountId > 0)
                return Singleton<GLAccountCachedCreator>.Instance.Create(systemAccountId, context);

            return null;
        }

        /// <summary>
        /// An account set on the definition always wins. Otherwise the system id is chosen from two
        /// flags: outlay with legal fees gives 404, outlay without gives 405, non-outlay with legal
        /// fees gives 401, and the rest give 402.
        /// </summary>
        public static GLAccount GetActivityGLAccount(ActivityDefinition definition, int? infoBureauId)
        {
            if (definition.GLAccount != null)
                return definition.GLAccount;

            int systemId = 0;
            if (definition.IsOutlay)
                systemId = definition.IsLegalFees ? 404 : 405;
            else
                systemId = definition.IsLegalFees ? 401 : 402;

            return GetSystemAccount(definition.Context, systemId, infoBureauId);
        }

        /// <summary>
        /// Treats an account as used when it has at least one posting or is referenced by a
        /// system-account mapping. Each check loads at most one row sorted by Id. Null or unsaved
        /// accounts always return false.
        /// </summary>
        public static bool AccountHaveTransaction(GLAccount account, Context context)
        {
            if (account == null || account.IsNew)
                return false;
            GLPostingCollection glPostingCollection = new GLPostingCollection(context);
            glPostingCollection.SortDescriptor.Add(LedgerEntity.GLPosting, StandardAttributes.Id, SortOrder.Ascending, SortNullOptions.Default);
            if (glPostingCollection.Load((ICriteria)new Criterion(LedgerEntity.GLPosting, GLPostingAttributes.AccountId, account.Id, Criterion.Operators.Equal), 0U, 1U) == Status.Success && glPostingCollection.Count > 0)
                return true;

            SystemAccountCollection systemAccountCollection = new SystemAccountCollection(context);
            systemAccountCollection.SortDescriptor.Add(LedgerEntity.SystemAccount, StandardAttributes.Id, SortOrder.Ascending, SortNullOptions.Default);
            if (systemAccountCollection.Load((ICriteria)new Criterion(LedgerEntity.SystemAccount, SystemAccountAttributes.AccountId, account.Id, Criterion.Operators.Equal), 0U, 1U) == Status.Success)
            {
                if (systemAccountCollection.Count > 0)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Finds the GL transaction that references the given business object by its ClassId and
        /// Id, including trust transactions. Results are sorted by Id, so the oldest matching
        /// transaction is returned. A null or unsaved link returns null.
        /// </summary>
        public static GLTransaction GetGLTransaction(BusinessObject link)
        {
            if (link == null || link.Id == 0)
                return (GLTransaction)null;
            GLTransactionCollection transactionCollection = new GLTransactionCollection(link.Context);
            transactionCollection.IncludeTrustTransaction = true;
            Criteria criteria = new Criteria();
            criteria.Add(new Criterion(LedgerEntity.GLTransaction, GLTransactionAttributes.RefObjectClassId, (object)link.ClassId, Criterion.Operators.Equal));
            criteria.Add(new Criterion(LedgerEntity.GLTransaction, GLTransactionAttributes.RefObjectId, (object)link.Id, Criterion.Operators.Equal));
            transactionCollection.SortDescriptor.Add(LedgerEntity.GLTransaction, StandardAttributes.Id, SortOrder.Ascending, SortNullOptions.Default);
            if (transactionCollection.Load((ICriteria)criteria, 0U, 0U) != Status.Success)
                transactionCollection = (GLTransactionCollection)null;
            return transactionCollection.FirstOrDefault<GLTransaction>();
        }

        /// <summary>
        /// Builds and saves one deposit that debits the bank and credits an offset account for the
        /// total of the given sub-ledger transactions. A Trust-category bank gives a Trust_Deposit
        /// credited to the undeposited-trust account; any other bank gives a GL_Deposit credited to
        /// system account 102. Returns the saved deposit, or null when any save fails. The
        /// transactions sequence is enumerated three times, so it must yield the same objects each
        /// time.
        /// </summary>
        public static GLTransaction CreateDeposit(DateTime date, GLAccount bank, string memo, IEnumerable<SubLedgerTransaction> transactions)
        {
            Context context = bank.Context;
            GLTransaction deposit = new GLTransaction(context);
            deposit.TransType = bank.Category == GLAccountCategory.Trust ? GLTransactionType.Trust_Deposit : GLTransactionType.GL_Deposit;
            deposit.TransDate = new DateTime?(date);
            deposit.Description = memo;
            Decimal amount = 0m;
            List<SubLedgerTransaction> linkeds = new List<SubLedgerTransaction>();
            using (IEnumerator<SubLedgerTransaction> enumerator = transactions.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    SubLedgerTransaction trans = enumerator.Current;
                    // Each amount is added as an absolute value. A trust withdrawal uses the
                    // credit of the first posting of its GL transaction. A multi-payment uses the
                    // sum of TotalPayAmount over all its linked transactions. Any other
                    // transaction uses TotalPayAmount, or TotalTransAmount when that is zero.
                    // Example: a withdrawal credited -150 and a payment with pay amount 0 and
                    // transaction amount -80 give 230.
                    if (trans.TransType == SubLedgerTransactionType.TrustWithdraw && trans.GLTransactionRef != null && trans.GLTransactionRef.Postings.Any())
                        amount += Math.Abs(trans.GLTransactionRef.Postings.FirstOrDefault().Credit);
                    else if (trans.TransType == SubLedgerTransactionType.MultiPayment)
                    {
                        IEnumerable<SubLedgerTransaction> linkedTransactions = BTSubLedgerTransaction.GetLinkedTransactions(trans);
                        // Sibling transactions of a multi-payment are kept, excluding the payment
                        // itself, so they can get the deposited prefix after the deposit is saved.
                        linkeds.AddRange(linkedTransactions.Where((Func<SubLedgerTransaction, bool>)(x => x.Id != trans.Id)));
                        amount += Math.Abs(linkedTransactions.Sum<SubLedgerTransaction>((Func<SubLedgerTransaction, Decimal>)(x => x.TotalPayAmount)));
                    }
                    else if (trans.TotalPayAmount.AmountIsNotZero())
                        amount += Math.Abs(trans.TotalPayAmount);
                    else
                        amount += Math.Abs(trans.TotalTransAmount);
                }
            }

            deposit.ApplyAmount(bank, amount, GLBalanceKind.Debit, false, false);
            if (deposit.TransType == GLTransactionType.GL_Deposit)
                deposit.ApplyAmount(102, new int?(), amount, GLBalanceKind.Credit, false, false);
            else
                deposit.ApplyAmount(BTGL.GetUndepositedTrustAccount(context), amount, GLBalanceKind.Credit, false, false);
            if (context.Storage.Transaction((DbStorage.MethodInTransaction)(() =>
            {
                Status status = Status.Success;
                // New sub-ledger transactions are saved before the deposit so that the later
                // Refresh and DepositId assignment work on stored rows.
                foreach (SubLedgerTransaction subLedgerTransaction in transactions)
                {
                    if (subLedgerTransaction.IsNew)
                    {
                        status = subLedgerTransaction.Save();
                        if (status != Status.Success)
                            return status;
                    }
                }

                status = deposit.Save();
                if (status == Status.Success)
                {
                    foreach (SubLedgerTransaction subLedgerTransaction in transactions)
                    {
                        // Each transaction is refreshed, linked to the new deposit id and given
                        // the deposited prefix with the deposit date in the application date
                        // format. A failed save stops the lambda and its Status becomes the
                        // failure.
                        subLedgerTransaction.Refresh();
                        subLedgerTransaction.DepositId = new int?(deposit.Id);
                        subLedgerTransaction.Description = string.Format(CoreStrings.TxtDepositedPrefixe, (object)date.ToString(context.ApplicationSettings.DateFormat), (object)subLedgerTransaction.Description);
                        status = subLedgerTransaction.Save();
                        if (status != Status.Success)
                            return status;
                    }

                    // Linked siblings get only the description prefix; DepositId is set only on
                    // the transactions passed in.
                    foreach (SubLedgerTransaction subLedgerTransaction in linkeds)
                    {
                        subLedgerTransaction.Refresh();
                        subLedgerTransaction.Description = string.Format(CoreStrings.TxtDepositedPrefixe, (object)date.ToString(context.ApplicationSettings.DateFormat), (object)subLedgerTransaction.Description);
                        status = subLedgerTransaction.Save();
                        if (status != Status.Success)
                            return status;
                    }
                }
                return status;
            }), true, false) == Status.Success)
                return deposit;

            return (GLTransaction)null;
        }

        /// <summary>
        /// Gives the number range that GetCategoryFromNumber uses for each category, for example
        /// 4000 to 4999 for Revenue and 7000 to 7000 for UndepositedTrust. Any other category
        /// leaves both outputs at 0.
        /// </summary>
        public static void GetNumberMinMaxForCategory(GLAccountCategory gLAccountCategory, out int min, out int max)
        {
            min = 0;
            max = 0;

            switch (gLAccountCategory)
            {
                case GLAccountCategory.Asset:
                    min = 1000;
                    max = 1999;
                    break;
                case GLAccountCategory.Liability:
                    min = 2000;
                    max = 2999;
                    break;
                case GLAccountCategory.Equity:
                    min = 3000;
                    max = 3999;
                    break;
                case GLAccountCategory.Revenue:
                    min = 4000;
                    max = 4999;
                    break;
                case GLAccountCategory.Expense:
                    min = 5000;
                    max = 5999;
                    break;
                case GLAccountCategory.Trust:
                    min = 6000;
                    max = 6999;
                    break;
                case GLAccountCategory.UndepositedTrust:
                    min = 7000;
                    max = 7000;
                    break;
            }
        }

        /// <summary>
        /// Reports a transaction as conciliated when any of its postings has a conciliation posting
        /// with a ConciliedDate. New transactions, or ones without postings, skip that query. Every
        /// path that finds nothing still ends with TransactionLockedByConciliation, so a closed
        /// conciliation period also counts.
        /// </summary>
        public static bool TransactionIsConcilied(GLTransaction transaction)
        {
            if (!transaction.IsNew && transaction.Postings.Any())
            {
                // The array holds posting ids, which is what the PostingId criterion below matches
                // against.
                int[] accountIds = transaction.Postings.Select(x => x.Id).ToArray();
                GLConciliationPostingCollection conciliationPostingCollection = new GLConciliationPostingCollection(transaction.Context);
                Criteria criteria = new Criteria();
                criteria.Add(new Criterion(LedgerEntity.GLConciliationPostings, GLConciliationPostingAttributes.PostingId, (object)accountIds, Criterion.Operators.In), Criteria.LogicalOperartors.And);
                conciliationPostingCollection.Load((ICriteria)criteria);
                if (conciliationPostingCollection.Where(x => x.ConciliedDate.HasValue).Any())
                    return true;
            }
            return TransactionLockedByConciliation(transaction);
        }

        /// <summary>
        /// A saved transaction is locked when it posts to a GST or QC PST received or paid account,
        /// and it is dated on or before the end of the period covered by the saved tax-rebate
        /// report parameters. It must also have a posting whose id is at most the highest posting
        /// id among the other GL_TaxRebate transactions. Posting ids are used as an ordering, so
        /// postings created after the last rebate stay editable. A transaction with no TransDate is
        /// never locked.
        /// </summary>
        public static bool TransactionIsLockedByTaxReport(GLTransaction transaction)
        {
            if (!transaction.IsNew)
            {
                // A set is used because the GST and PST taxes may share received or paid accounts.
                var taxAccounts = new HashSet<int>();
                Tax gstTax = BTTax.GetBySystemId(TaxSystemId.GST, transaction.Context);
                if (gstTax != null)
                {
                    if (gstTax.ReceivedGLAccountId.HasValue)
                        taxAccounts.Add(gstTax.ReceivedGLAccountId.Value);
                    if (gstTax.PaidGLAccountId.HasValue)
                        taxAccounts.Add(gstTax.PaidGLAccountId.Value);
                }
                Tax pstTax = BTTax.GetBySystemId(TaxSystemId.QcPST, transaction.Context);
                if (pstTax != null)
                {
                    if (pstTax.ReceivedGLAccountId.HasValue)
                        taxAccounts.Add(pstTax.ReceivedGLAccountId.Value);
                    if (pstTax.PaidGLAccountId.HasValue)
                        taxAccounts.Add(pstTax.PaidGLAccountId.Value);
                }
                if (transaction.Postings.Any(x => taxAccounts.Contains(x.AccountId)))
                {
                    DataObjects.MetaData reportParams = BTReportParams.GetTaxRebateReportParams(transaction.Context);
                    if (reportParams != null && reportParams.MetaDataObject is TaxRebateReportParams trrParams)
                    {
                        DateTime? endDate = new DateTime?(trrParams.EndPeriodCoveringDate);
                        if (endDate.HasValue)
                        {
                            DateTime? nullable = transaction.TransDate;
                            DateTime? dateTime2 = endDate;
                            // The lifted comparison is true only when both dates have values and
                            // the transaction date is on or before the report end.
                            if ((nullable.HasValue & dateTime2.HasValue ? (nullable.GetValueOrDefault() <= dateTime2.GetValueOrDefault() ? 1 : 0) : 0) != 0)
                            {
                                int lastPostingId = 0;
                                var reportTransactions = new GLTransactionCollection(transaction.Context);
                                Criteria filter = new Criteria();
                                filter.Add(new Criterion(LedgerEntity.GLTransaction, GLTransactionAttributes.TransTypeId, GLTransactionType.GL_TaxRebate, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
                                reportTransactions.Load((ICriteria)filter);
                                // The transaction itself is skipped so that a rebate transaction
                                // does not lock itself. Example: rebate postings up to id 900 lock
                                // a transaction with posting 850 but not one whose postings start
                                // at 910.
                                foreach (var reportTransaction in reportTransactions.Where(x => x.Id != transaction.Id))
                                {
                                    if (reportTransaction.Postings.Any())
                                    {
                                        int lastReportPosting = reportTransaction.Postings.Max(x => x.Id);
                                        lastPostingId = Math.Max(lastPostingId, lastReportPosting);
                                    }
                                }
                                if (lastPostingId > 0 && transaction.Postings.Any(x => x.Id <= lastPostingId))
                                    return true;
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Builds the void prompt by prefixing warnings to the base confirmation text. The
        /// closed-period warning is added when the date lies outside the normal allowed range but
        /// inside the extended one. For PPA transactions, a message with the transaction number and
        /// the counts of linked GL and sub-ledger transactions is added before it.
        /// </summary>
        public static string GetVoidConfirmation(GLTransaction transaction)
        {
            string str = CoreStrings.TxtVoidTransactionConfirm;
            DateRange allowedTransactionDate1 = BTGL.GetAllowedTransactionDate(transaction.Context, false);
            DateRange allowedTransactionDate2 = BTGL.GetAllowedTransactionDate(transaction.Context, true);
            if (!allowedTransactionDate1.Include(transaction.TransDate, true) && allowedTransactionDate2.Include(transaction.TransDate, true))
                str = CoreStrings.WarningTransClosedPeriod + Environment.NewLine + str;
            if (transaction.TransType == GLTransactionType.AR_PPA || transaction.TransType == GLTransactionType.AP_PPA)
            {
                List<BusinessObject> ppaLinkedTransactions = BTGL.GettPPALinkedTransactions(transaction);
                int num1 = ppaLinkedTransactions.Count<BusinessObject>((Func<BusinessObject, bool>)(x => x is GLTransaction));
                int num2 = ppaLinkedTransactions.Count<BusinessObject>((Func<BusinessObject, bool>)(x => x is SubLedgerTransaction));
                str = string.Format(transaction.TransType == GLTransactionType.AR_PPA ? CoreStrings.TxtVoidPPAConfirm : CoreStrings.TxtVoidPPAConfirm, (object)transaction.Number, (object)num1, (object)num2) + Environment.NewLine + str;
            }
            return str;
        }

        /// <summary>
        /// Checks, in order: a void permission, at least one posting, a date inside the extended
        /// allowed range, and reserved-account use for journals without the extra permission. The
        /// rest depends on the type. PPA transactions need that permission and no locked linked
        /// transaction. External payments need updatable linked sub-ledger transactions. Journals
        /// and deposits need no conciliation or tax lock. Every other transaction type returns
        /// false.
        /// </summary>
        public static bool CanVoidTransaction(GLTransaction transaction)
        {
            if (transaction == null || !Singleton<PermissionManager>.Instance.HasAccess(-1320, 4, transaction.Context))
                return false;
            if (transaction.Postings.Count == 0 || !BTGL.GetAllowedTransactionDate(transaction.Context, true).Include(transaction.TransDate, true))
                return false;

            if (transaction.TransType == GLTransactionType.GL_Journal && !Singleton<PermissionManager>.Instance.HasAccess(-1351, 1, transaction.Context))
            {
                // A journal that posts to any reserved system account can be voided only with that
                // extra permission.
                int[] reservedAccounts = GetReservedAccountIds(transaction.Context);
                if (transaction.Postings.Any(x => reservedAccounts.Contains(x.AccountId)))
                    return false;
            }

            if (transaction.TransType == GLTransactionType.AR_PPA || transaction.TransType == GLTransactionType.AP_PPA)
            {
                if (!Singleton<PermissionManager>.Instance.HasAccess(-1351, 1, transaction.Context))
                    return false;

                var ppaLinkedTransactions = BTGL.GettPPALinkedTransactions(transaction);
                var errorStr = string.Empty;
                // The PPA transaction itself shares its own reference, so it is among the linked
                // GL transactions checked here for conciliation and tax locks.
                foreach (GLTransaction item in ppaLinkedTransactions.OfType<GLTransaction>())
                {
                    if (BTGL.TransactionIsConcilied(item))
                        return false;
                    if (BTGL.TransactionIsLockedByTaxReport(item))
                        return false;
                }
                foreach (SubLedgerTransaction item in ppaLinkedTransactions.OfType<SubLedgerTransaction>())
                {
                    if (!BTSubLedgerTransaction.TransactionUpdateAllowed(item, out errorStr, true, false, false))
                        return false;
                }
                return true;
            }
            // External payments are judged only by whether each linked sub-ledger transaction may
            // still be updated; conciliation and tax locks are not checked on this path.
            if (transaction.TransType == GLTransactionType.AR_ExternalPayment)
            {
                var linkedTransactions = BTGL.GetLinkedExternalPaymentTransactions(transaction);
                var errorStr = string.Empty;
                foreach (SubLedgerTransaction item in linkedTransactions.OfType<SubLedgerTransaction>())
                {
                    if (!BTSubLedgerTransaction.TransactionUpdateAllowed(item, out errorStr, true, false, false))
                        return false;
                }
                return true;
            }
            if ((transaction.TransType == GLTransactionType.GL_Journal || transaction.TransType == GLTransactionType.GL_Deposit || transaction.TransType == GLTransactionType.Trust_Deposit) && (!BTGL.TransactionIsConcilied(transaction) && !BTGL.TransactionIsLockedByTaxReport(transaction)))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Loads the sub-ledger transaction whose Id equals the transaction's RefObjectId, together
        /// with those whose SrcTransId equals it; the second criterion is added with Or.
        /// </summary>
        public static List<BusinessObject> GetLinkedExternalPaymentTransactions(GLTransaction transaction)
        {
            List<BusinessObject> businessObjectList = new List<BusinessObject>();
            Criteria filter = new Criteria();
            SubLedgerTransactionCollection linkedExternalTransactions = new SubLedgerTransactionCollection(transaction.Context);
            filter = new Criteria();
            filter.Add(new Criterion(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.SrcTransId, transaction.RefObjectId, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
            filter.Add(new Criterion(LedgerEntity.SubLedgerTransaction, StandardAttributes.Id, transaction.RefObjectId, Criterion.Operators.Equal), Criteria.LogicalOperartors.Or);
            linkedExternalTransactions.Load((ICriteria)filter);
            businessObjectList.AddRange(linkedExternalTransactions);
            return businessObjectList;
        }

        /// <summary>
        /// Collects everything tied to a PPA through its reference. This means all GL transactions
        /// with the same RefObjectId and RefObjectClassId, including the given one. It also takes
        /// the sub-ledger transactions whose Id or SrcTransId equals the RefObjectId. GL
        /// transactions come first in the list.
        /// </summary>
        public static List<BusinessObject> GettPPALinkedTransactions(GLTransaction transaction)
        {
            List<BusinessObject> businessObjectList = new List<BusinessObject>();
            GLTransactionCollection transactionCollection = new GLTransactionCollection(transaction.Context);
            Criteria filter = new Criteria();
            filter.Add(new Criterion(LedgerEntity.GLTransaction, GLTransactionAttributes.RefObjectId, transaction.RefObjectId, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
            filter.Add(new Criterion(LedgerEntity.GLTransaction, GLTransactionAttributes.RefObjectClassId, transaction.RefObjectClassId, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
            transactionCollection.Load((ICriteria)filter);
            businessObjectList.AddRange(transactionCollection);
            SubLedgerTransactionCollection transactionCollection1 = new SubLedgerTransactionCollection(transaction.Context);
            filter = new Criteria();
            filter.Add(new Criterion(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.SrcTransId, transaction.RefObjectId, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
            filter.Add(new Criterion(LedgerEntity.SubLedgerTransaction, StandardAttributes.Id, transaction.RefObjectId, Criterion.Operators.Equal), Criteria.LogicalOperartors.Or);
            transactionCollection1.Load((ICriteria)filter);
            businessObjectList.AddRange(transactionCollection1);
            return businessObjectList;
        }

        /// <summary>
        /// Voids the transaction and undoes its side effects inside one storage transaction,
        /// returning the first non-success Status. Unsaved transactions (Id 0) skip the side
        /// effects and are only voided and saved.
        /// </summary>
        public static Status VoidTransaction(GLTransaction transaction)
        {
            return transaction.Context.Storage.Transaction((DbStorage.MethodInTransaction)(() =>
            {
                Status status = Status.Success;
                if (transaction.Id > 0)
                {
                    // For deposits, every sub-ledger transaction carrying this DepositId is
                    // unlinked and given the cancelled prefix; siblings of a multi-payment get the
                    // prefix and are saved one by one before the whole collection is saved.
                    if (transaction.TransType == GLTransactionType.GL_Deposit || transaction.TransType == GLTransactionType.Trust_Deposit)
                    {
                        SubLedgerTransactionCollection transactionCollection = new SubLedgerTransactionCollection(transaction.Context);
                        transactionCollection.Load((ICriteria)new Criterion(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.DepositId, transaction.Id, Criterion.Operators.Equal), 0U, 0U);
                        if (transactionCollection.Any())
                        {
                            foreach (SubLedgerTransaction subLedgerTransaction in transactionCollection)
                            {
                                SubLedgerTransaction item = subLedgerTransaction;
                                item.Deposit = (GLTransaction)null;
                                item.Description = string.Format(CoreStrings.TxtDepositCanceledPrefixe, (object)item.Description);
                                if (item.TransType == SubLedgerTransactionType.MultiPayment)
                                {
                                    foreach (SubLedgerTransaction ledgerTransaction in BTSubLedgerTransaction.GetLinkedTransactions(item).Where<SubLedgerTransaction>((Func<SubLedgerTransaction, bool>)(x => x.Id != item.Id)))
                                    {
                                        ledgerTransaction.Description = string.Format(CoreStrings.TxtDepositCanceledPrefixe, (object)ledgerTransaction.Description);
                                        status = ledgerTransaction.Save();
                                        if (status != Status.Success)
                                            return status;
                                    }
                                }
                            }
                            status = transactionCollection.Save();
                            if (status != Status.Success)
                                return status;
                        }
                    }
                }
                if (transaction.Id > 0)
                {
                    if (transaction.TransType == GLTransactionType.AR_PPA || transaction.TransType == GLTransactionType.AP_PPA)
                    {
                        List<BusinessObject> ppaLinkedTransactions = BTGL.GettPPALinkedTransactions(transaction);
                        // Every other GL transaction sharing the PPA reference is voided and
                        // saved; the given transaction is skipped here and voided at the end.
                        foreach (GLTransaction gltransaction in ppaLinkedTransactions.OfType<GLTransaction>())
                        {
                            if (gltransaction.Id != transaction.Id)
                            {
                                gltransaction.Void();
                                status = gltransaction.Save();
                                if (status != Status.Success)
                                    return status;
                            }
                        }
                        foreach (SubLedgerTransaction item in ppaLinkedTransactions.OfType<SubLedgerTransaction>())
                        {
                            // Before each linked sub-ledger transaction is deleted, the matter's
                            // PPA info is rolled back: the last amount and date become the next
                            // ones and are then cleared. The void fails with InvalidObject when
                            // the info names a different last transaction or lacks a last date or
                            // amount. Only the most recent PPA can be undone this way.
                            PPAInfo ppaInfo = new PPAInfo(transaction.Context);
                            if (ppaInfo.Load((ICriteria)new Criterion(LedgerEntity.PPAInfo, PPAInfoAttributes.MatterId, item.MatterRef.Id, Criterion.Operators.Equal)) == Status.Success)
                            {
                                if (ppaInfo.LastTransaction != null && ppaInfo.LastTransaction.Id != item.Id)
                                    return Status.InvalidObject;
                                if (!ppaInfo.LastDate.HasValue || !ppaInfo.LastAmount.HasValue)
                                    return Status.InvalidObject;
                                ppaInfo.NextAmount = ppaInfo.LastAmount.GetValueOrDefault();
                                ppaInfo.NextDate = ppaInfo.LastDate;
                                ppaInfo.LastAmount = new Decimal?();
                                ppaInfo.LastDate = new DateTime?();
                                status = ppaInfo.Save();
                                if (status != Status.Success)
                                    return status;
                            }
                            status = item.Delete();
                            if (status != Status.Success)
                                return status;
                        }
                    }
                }
                // For external payments, linked client transactions other than one sharing this
                // transaction's id are voided and saved.
                if (transaction.Id > 0 && transaction.TransType == GLTransactionType.AR_ExternalPayment)
                {
                    List<BusinessObject> paymentTransactions = BTGL.GetLinkedExternalPaymentTransactions(transaction);
                    foreach (ClientTransaction clientTransaction in paymentTransactions.OfType<ClientTransaction>())
                    {
                        if (clientTransaction.Id != transaction.Id)
                        {
                            clientTransaction.Void(false);
                            status = clientTransaction.Save();
                            if (status != Status.Success)
                                return status;
                        }
                    }
                }
                if (status != Status.Success)
                    return status;
                // The transaction itself is voided last, after every linked change has succeeded.
                transaction.Void();
                return transaction.Save();
            }), true, false);
        }

        /// <summary>
        /// Only the conciliation with the latest StartDate for its account may be deleted; when
        /// none is found for the account, deletion is allowed.
        /// </summary>
        public static bool CanDeleteConciliation(GLConciliation conciliation)
        {
            GLConciliationCollection conciliationCollection = new GLConciliationCollection(conciliation.Context);
            conciliationCollection.SortDescriptor.Add(LedgerEntity.GLConciliation, GLConciliationAttributes.StartDate, SortOrder.Descending, SortNullOptions.Default);
            conciliationCollection.MaxCount = new int?(1);
            Criteria criteria = new Criteria();
            criteria.Add(new Criterion(LedgerEntity.GLConciliation, GLConciliationAttributes.AccountId, conciliation.AccountId, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
            conciliationCollection.Load((ICriteria)criteria, 0U, 0U);
            if (conciliationCollection.Count <= 0)
                return true;
            return conciliation.Id == conciliationCollection[0].Id;
        }

        /// <summary>
        /// Looks for the earliest other open conciliation on the same account. Closing is allowed
        /// when none exists, or when this conciliation starts on or before that one. Example: this
        /// one starts 2024-02-01 and another open one starts 2024-01-01, so closing is refused. A
        /// missing start date on either side also refuses.
        /// </summary>
        public static bool CanCloseConciliation(GLConciliation conciliation)
        {
            GLConciliationCollection conciliationCollection = new GLConciliationCollection(conciliation.Context);
            conciliationCollection.SortDescriptor.Add(LedgerEntity.GLConciliation, GLConciliationAttributes.StartDate, SortOrder.Ascending, SortNullOptions.Default);
            conciliationCollection.MaxCount = new int?(1);
            Criteria filter = new Criteria();
            filter.Add(new Criterion(LedgerEntity.GLConciliation, GLConciliationAttributes.AccountId, conciliation.AccountId, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
            filter.Add(new Criterion(LedgerEntity.GLConciliation, GLConciliationAttributes.Closed, false, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
            filter.Add(new Criterion(LedgerEntity.GLConciliation, StandardAttributes.Id, conciliation.Id, Criterion.Operators.NotEqual), Criteria.LogicalOperartors.And);
            conciliationCollection.Load((ICriteria)filter, 0U, 0U);
            if (conciliationCollection.Count > 0)
            {
                DateTime? nullable1 = conciliation.StartDate;
                DateTime? dateTime = conciliationCollection[0].StartDate;
                if (!nullable1.HasValue || !dateTime.HasValue)
                    return false;
                return nullable1.Value <= dateTime.Value;
            }
            return true;
        }

        /// <summary>
        /// True when the same account has a conciliation whose StartDate is later than this one's.
        /// </summary>
        public static bool HasNextConciliation(GLConciliation conciliation)
        {
            GLConciliationCollection conciliationCollection = new GLConciliationCollection(conciliation.Context);
            conciliationCollection.SortDescriptor.Add(LedgerEntity.GLConciliation, GLConciliationAttributes.StartDate, SortOrder.Ascending, SortNullOptions.Default);
            conciliationCollection.MaxCount = new int?(1);
            Criteria criteria = new Criteria();
            criteria.Add(new Criterion(LedgerEntity.GLConciliation, GLConciliationAttributes.AccountId, conciliation.AccountId, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
            criteria.Add(new Criterion(LedgerEntity.GLConciliation, GLConciliationAttributes.StartDate, conciliation.StartDate, Criterion.Operators.GreaterThan), Criteria.LogicalOperartors.And);
            conciliationCollection.Load((ICriteria)criteria, 0U, 0U);
            return conciliationCollection.Count > 0;
        }

        /// <summary>
        /// A transaction is locked when any account it posts to has a closed conciliation ending on
        /// or after its date. Example: a conciliation closed through 2024-01-31 locks a transaction
        /// dated 2024-01-15 on that account. A transaction without postings is never locked.
        /// </summary>
        public static bool TransactionLockedByConciliation(GLTransaction transaction)
        {
            if (transaction.Postings.Count == 0)
                return false;
            int[] array = transaction.Postings.Select<GLPosting, int>((Func<GLPosting, int>)(x => x.AccountId)).ToArray<int>();
            GLConciliationCollection conciliationCollection = new GLConciliationCollection(transaction.Context);
            Criteria filter = new Criteria();
            filter.Add(new Criterion(LedgerEntity.GLConciliation, GLConciliationAttributes.AccountId, (object)array, Criterion.Operators.In), Criteria.LogicalOperartors.And);
            filter.Add(new Criterion(LedgerEntity.GLConciliation, GLConciliationAttributes.Closed, true, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
            filter.Add(new Criterion(LedgerEntity.GLConciliation, GLConciliationAttributes.EndDate, transaction.TransDate, Criterion.Operators.GreaterThanOrEqual), Criteria.LogicalOperartors.And);
            return conciliationCollection.QueryCount(filter) > 0L;
        }

        /// <summary>
        /// Same test as TransactionLockedByConciliation for a single account and date.
        /// </summary>
        public static bool AccountLockedByConciliation(int accountId, DateTime date, Context context)
        {
            GLConciliationCollection conciliationCollection = new GLConciliationCollection(context);
            Criteria filter = new Criteria();
            filter.Add(new Criterion(LedgerEntity.GLConciliation, GLConciliationAttributes.AccountId, accountId, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
            filter.Add(new Criterion(LedgerEntity.GLConciliation, GLConciliationAttributes.Closed, (object)true, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
            filter.Add(new Criterion(LedgerEntity.GLConciliation, GLConciliationAttributes.EndDate, (object)date, Criterion.Operators.GreaterThanOrEqual), Criteria.LogicalOperartors.And);
            return conciliationCollection.QueryCount(filter) > 0L;
        }

        /// <summary>
        /// Loads the postings of one account whose transaction date falls in the range, with the
        /// range criteria added by BTCriteria.
        /// </summary>
        public static GLPostingCollection GetAcountPostingForDates(DateRange range, int accountId, Context context)
        {
            GLPostingCollection glPostingCollection = new GLPostingCollection(context);
            Criteria filter = new Criteria();
            BTCriteria.AddDateRangeCriteria(filter, LedgerEntity.GLPosting, GLPostingAttributes.TransactionDate, range);
            filter.Add(new Criterion(LedgerEntity.GLPosting, GLPostingAttributes.AccountId, accountId, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
            glPostingCollection.Load((ICriteria)filter);
            return glPostingCollection;
        }

        /// <summary>
        /// Uses the account category's balance kind, so a revenue account with debit 100 and credit
        /// 250 gives 150.
        /// </summary>
        public static Decimal GetNormalizedAmount(GLAccount account, Decimal debit, Decimal credit)
        {
            return GetNormalizedAmount(GetCategoryBalanceKind(account.Category), debit, credit);
        }

        /// <summary>
        /// Credit accounts return credit minus debit; Debit and Default both return debit minus
        /// credit.
        /// </summary>
        public static Decimal GetNormalizedAmount(GLBalanceKind kind, Decimal debit, Decimal credit)
        {
            if (kind == GLBalanceKind.Credit)
                return credit - debit;
            return debit - credit;
        }

        /// <summary>
        /// Maps each active Asset or Liability account with the Bank sub-category, or Bank or
        /// CreditCard when includeCC is true, to a label of number, name and the folio in
        /// parentheses when one exists. Entries are added in order of the number string.
        /// </summary>
        public static Dictionary<int, string> GetBanks(Context context, bool includeCC = true)
        {
            Dictionary<int, string> bankAccounts = new Dictionary<int, string>();
            GLAccountCollection glAccountCollection = new GLAccountCollection(context);
            Criteria criteria = new Criteria();
            criteria.Add(new Criterion(LedgerEntity.GLAccount, GLAccountAttributes.IsInactive, false, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
            criteria.Add(new Criterion(LedgerEntity.GLAccount, GLAccountAttributes.Category, new GLAccountCategory[2]
            {
                GLAccountCategory.Asset,
                GLAccountCategory.Liability
            }, Criterion.Operators.In), Criteria.LogicalOperartors.And);
            if (includeCC)
            {
                criteria.Add(new Criterion(LedgerEntity.GLAccount, GLAccountAttributes.SubCategory, new GLAccountSubCategory[2]
                {
                    GLAccountSubCategory.Bank,
                    GLAccountSubCategory.CreditCard
                }, Criterion.Operators.In), Criteria.LogicalOperartors.And);
            }
            else
            {
                criteria.Add(new Criterion(LedgerEntity.GLAccount, GLAccountAttributes.SubCategory, GLAccountSubCategory.Bank, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
            }
            glAccountCollection.Load((ICriteria)criteria);
            foreach (GLAccount account in glAccountCollection.OrderBy(x => x.Number))
            {
                string str = BTGL.GetFolio(account);
                bankAccounts[account.Id] = account.Number + " " + account.Name.ToString() + (!string.IsNullOrEmpty(str) ? " (" + str + ")" : "");
            }

            return bankAccounts;
        }

        /// <summary>
        /// The first group joins the Bank sub-category and the Trust category with Or; it is then
        /// nested and And-ed with the active flag, so inactive bank and trust accounts are left
        /// out.
        /// </summary>
        public static GLAccountCollection GetActiveBank(Context context)
        {
            GLAccountCollection glAccountCollection = new GLAccountCollection(context);
            Criteria criteria1 = new Criteria();
            criteria1.Add(new Criterion(LedgerEntity.GLAccount, GLAccountAttributes.SubCategory, GLAccountSubCategory.Bank, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
            criteria1.Add(new Criterion(LedgerEntity.GLAccount, GLAccountAttributes.Category, GLAccountCategory.Trust, Criterion.Operators.Equal), Criteria.LogicalOperartors.Or);
            Criteria criteria2 = new Criteria();
            criteria2.Add(criteria1, Criteria.LogicalOperartors.And);
            criteria2.Add(new Criterion(LedgerEntity.GLAccount, GLAccountAttributes.IsInactive, (object)false, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
            glAccountCollection.Load((ICriteria)criteria2);
            return glAccountCollection;
        }

        /// <summary>
        /// Labels trust accounts like GetBanks, with the bank number, branch and folio joined by
        /// dashes. A positive defaultId also includes that account even when it is inactive or not
        /// Trust, so a stored selection still appears in the list.
        /// </summary>
        public static Dictionary<int, string> GetTrustAccounts(Context context, int defaultId = 0)
        {
            Dictionary<int, string> trustAccounts = new Dictionary<int, string>();
            GLAccountCollection loadTrustAccounts = BTGL.LoadTrustAccounts(context, new int?(defaultId));
            foreach (GLAccount glAccount in loadTrustAccounts.OrderBy<GLAccount, string>((Func<GLAccount, string>)(x => x.Number)))
            {
                BankAccountInfo bankAccountInfo = glAccount.SubCategoryMetaData as BankAccountInfo;
                string str = "";
                if (bankAccountInfo != null)
                {
                    string[] strArray = new string[3]
                    {
                        bankAccountInfo.BankNumber,
                        bankAccountInfo.SuccursalNumber,
                        bankAccountInfo.Folio
                    };
                    str = string.Join<string>("-", ((IEnumerable<string>)strArray).Where<string>((Func<string, bool>)(x => !string.IsNullOrEmpty(x))).ToArray<string>());
                }
                trustAccounts[glAccount.Id] = glAccount.Number + " " + glAccount.Name.ToString() + (!string.IsNullOrEmpty(str) ? " (" + str + ")" : "");
            }
            return trustAccounts;
        }

        /// <summary>
        /// Builds "Id equals defaultId" Or (Trust category And active); with a null or non-positive
        /// defaultId only the Trust-and-active group is added.
        /// </summary>
        private static GLAccountCollection LoadTrustAccounts(Context context, int? defaultId)
        {
            GLAccountCollection glAccountCollection = new GLAccountCollection(context);
            Criteria criteria1 = new Criteria();
            if (defaultId.GetValueOrDefault(0) > 0)
                criteria1.Add(new Criterion(LedgerEntity.GLAccount, StandardAttributes.Id, (object)defaultId, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
            Criteria criteria2 = new Criteria();
            criteria2.Add(new Criterion(LedgerEntity.GLAccount, GLAccountAttributes.Category, GLAccountCategory.Trust, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
            criteria2.Add(new Criterion(LedgerEntity.GLAccount, GLAccountAttributes.IsInactive, (object)false, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
            criteria1.Add(criteria2, Criteria.LogicalOperartors.Or);
            glAccountCollection.Load((ICriteria)criteria1, 0U, 0U);
            return glAccountCollection;
        }

        /// <summary>
        /// Picks, by lowest number string, the active trust account whose category metadata is a
        /// TrustAccountInfo with Type General; returns null when none qualifies.
        /// </summary>
        public static GLAccount GetGeneralTrustAccounts(Context context)
        {
            IEnumerable<GLAccount> source = BTGL.LoadTrustAccounts(context, new int?()).Where<GLAccount>((Func<GLAccount, bool>)(x =>
            {
                if (!(x.CategoryMetaData is TrustAccountInfo) || !(x.CategoryMetaData as TrustAccountInfo).Type.HasValue)
                    return false;
                return (x.CategoryMetaData as TrustAccountInfo).Type.Value == TrustAccountType.General;
            })).OrderBy<GLAccount, string>((Func<GLAccount, string>)(x => x.Number));

            return source.FirstOrDefault<GLAccount>();
        }

        /// <summary>
        /// Rebuilds the indexed GL transaction table: indexes are dropped, every transaction
        /// including trust ones is synced in pages of 999 by ascending Id, and indexes are
        /// recreated. Nothing runs after a failed drop, and the result is the drop or recreate
        /// status.
        /// </summary>
        public static Status FixIndexedGLTransactions(Context context, IJCProgress progress)
        {
            Status status = Status.Success;
            status = BTGL.DeleteGLTransactionIndexes(context);
            if (status == Status.Success)
            {
                uint num1 = 999;
                if (progress != null)
                {
                    progress.Reset(CoreStrings.StepAppOptimization);
                    progress.IncrementValue(null, "Mise à jour des transactions grand livre indexés..");
                }
                long num2 = new GLTransactionCollection(context)
                {
                    IncludeTrustTransaction = true
                }.QueryCount(null);
                if (progress != null)
                {
                    progress.Value = 0L;
                    progress.Maximum = num2;
                }
                // The page count rounds up by adding one, so 2500 transactions give three pages at
                // offsets 0, 999 and 1998; an exact multiple such as 1998 gives one extra empty
                // page.
                int num3 = (int)(num2 / (long)num1) + 1;
                for (int index = 0; index < num3; ++index)
                {
                    GLTransactionCollection transactionCollection = new GLTransactionCollection(context)
                    {
                        IncludeTrustTransaction = true
                    };
                    transactionCollection.SortDescriptor.Add(LedgerEntity.GLTransaction, StandardAttributes.Id, SortOrder.Ascending, SortNullOptions.Default);
                    transactionCollection.Load((uint)index * num1, num1);
                    foreach (GLTransaction transac in transactionCollection)
                    {
                        // An existing indexed record is reused; otherwise a new one is created and
                        // filled by SyncFrom.
                        IndexedGLTransaction indexedGlTransaction = Singleton<IndexedGLTransactionCreator>.Instance.Create(transac.Id, context) ?? new IndexedGLTransaction(context);
                        indexedGlTransaction.SyncFrom(transac);
                        if (progress != null)
                            ++progress.Value;
                    }
                }
                status = BTGL.CreateGLTransactionIndexes(context);
            }
            return status;
        }

        public static Status DeleteGLTransactionIndexes(Context context)
        {
            DataAccessBase dataAccessBase = new DAIndexedGLTransaction(context.Storage);
            return (dataAccessBase as DAIndexedGLTransaction).DeleteIndexes();
        }

        public static Status CreateGLTransactionIndexes(Context context)
        {
            DAIndexedGLTransaction dataAccess = new DAIndexedGLTransaction(context.Storage);
            return dataAccess.CreateIndexes();
        }

        /// <summary>
        /// Returns the saved opening-balance transaction when one loads; otherwise an unsaved new
        /// one with the standard description, dated on the conversion date, which the caller must
        /// save.
        /// </summary>
        public static GLTransaction GetOpeningBalanceTransaction(Context context)
        {
            GLTransaction glTransaction = new GLTransaction(context);
            if (glTransaction.Load((ICriteria)new Criterion(LedgerEntity.GLTransaction, GLTransactionAttributes.TransTypeId, GLTransactionType.GL_OpeningBalance, Criterion.Operators.Equal)) != Status.Success)
            {
                glTransaction = new GLTransaction(context);
                glTransaction.Description = "Inscription des soldes d'ouvertures";
                glTransaction.TransDate = LedgerModule.GetLedgerModule(context).GetConversionDate();
                glTransaction.TransType = GLTransactionType.GL_OpeningBalance;
            }
            return glTransaction;
        }

        /// <summary>
        /// Computes the balance of all revenue and expense postings dated before the fiscal year
        /// that contains date, that is, up to the day before its start. The result stays zero when
        /// there are no such accounts or the query throws. The exception is handed to Close and not
        /// rethrown. A Default kind resolves to the Equity kind, and a Credit kind flips the sign.
        /// </summary>
        public static Decimal GetBNRVirtualBalance(Context Context, DateTime date, GLBalanceKind kind = GLBalanceKind.Default)
        {
            Decimal result;
            result = new Decimal();
            Criteria filter = new Criteria();
            filter.Add(new Criterion(LedgerEntity.GLAccount, GLAccountAttributes.Category, new GLAccountCategory[2]
            {
                GLAccountCategory.Revenue,
                GLAccountCategory.Expense
            }, Criterion.Operators.In), Criteria.LogicalOperartors.And);
            GLAccountCollection accountCollection = new GLAccountCollection(Context);
            // Only account ids are queried, since they are needed just for the posting filter
            // below.
            accountCollection.Query(new Enum[1]
            {
                (Enum) StandardAttributes.Id
            }, filter, 0U, 0U);
            if (!accountCollection.Any<GLAccount>())
                return Decimal.Zero;
            filter = new Criteria();
            filter.Add(new Criterion(LedgerEntity.GLPosting, GLPostingAttributes.AccountId, accountCollection.Select<GLAccount, int>((Func<GLAccount, int>)(x => x.Id)).ToArray<int>(), Criterion.Operators.In), Criteria.LogicalOperartors.And);
            DateRange range = new DateRange(new DateTime?(), new DateTime?(BTGL.GetFiscalYearStart(Context, new DateTime?(date)).AddDays(-1.0)));
            BTCriteria.AddDateRangeCriteria(filter, LedgerEntity.GLPosting, GLPostingAttributes.TransactionDate, range);
            DbStorageRef dbStorageRef = Context.Storage.NewReference();
            try
            {
                dbStorageRef.Open(true);
                (accountCollection.First<GLAccount>().GetDAInstance() as DAGLAccount).GetAccountVariation(filter, out result);
                dbStorageRef.Close();
            }
            catch (Exception ex)
            {
                dbStorageRef.Close(ex);
            }
            if (kind == GLBalanceKind.Default)
                kind = BTGL.GetCategoryBalanceKind(GLAccountCategory.Equity);
            if (kind == GLBalanceKind.Credit)
                return -result;
            return result;
        }

        /// <summary>
        /// Sums the variation of one account's postings, narrowed by any extra criteria And-ed on.
        /// A null account, or a storage transaction that does not return Success, gives zero.
        /// </summary>
        public static Decimal GetAccountVariation(GLAccount account, ICriteria criteria = null)
        {
            if (account == null)
                return Decimal.Zero;
            Criteria filter = new Criteria();
            filter.Add(new Criterion(LedgerEntity.GLPosting, GLPostingAttributes.AccountId, account.Id, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
            if (criteria != null)
                filter.Add(criteria, Criteria.LogicalOperartors.And);
            DAGLAccount da = account.GetDAInstance() as DAGLAccount;
            Decimal variation = 0;
            if (account.Context.Storage.Transaction((DbStorage.MethodInTransaction)(() => da.GetAccountVariation(filter, out variation)), false, false) == Status.Success)
                return variation;
            return Decimal.Zero;
        }

        /// <summary>
        /// Builds unsaved year-end closing journals for each past fiscal year whose last day lies
        /// in the range. Each journal debits every revenue and expense account by its credit
        /// balance for that year and credits the total to system account 300. A missing range end
        /// or start is filled from the last or first transaction date; when that is also missing,
        /// an empty list is returned.
        /// </summary>
        public static List<GLTransaction> GetBNRVirtualTransactions(Context Context, DateRange range)
        {
            List<GLTransaction> glTransactionList = new List<GLTransaction>();
            if (!range.End.HasValue)
            {
                range = new DateRange(BTGL.GetLastTransactionDate(Context), range.End);
                if (!range.End.HasValue)
                    return glTransactionList;
            }

            if (!range.Start.HasValue)
            {
                range = new DateRange(BTGL.GetFirstTransactionDate(Context), range.End);
                if (!range.Start.HasValue)
                    return glTransactionList;
            }

            Criteria filter = new Criteria();
            filter.Add(new Criterion(LedgerEntity.GLAccount, GLAccountAttributes.Category, new GLAccountCategory[2]
            {
                GLAccountCategory.Revenue,
                GLAccountCategory.Expense
            }, Criterion.Operators.In), Criteria.LogicalOperartors.And);
            GLAccountCollection glAccountCollection1 = new GLAccountCollection(Context);
            glAccountCollection1.Load((ICriteria)filter, 0U, 0U);
            if (!glAccountCollection1.Any() == true)
                return glTransactionList;

            GLAccount systemAccount = BTGL.GetSystemAccount(Context, 300, new int?());
            DateRange dateRange = BTGL.CurrentFiscalYear(Context);
            // Without an end for the current fiscal year no closing dates can be derived, so the
            // list stays empty.
            if (dateRange.End.HasValue)
            {
                // Starts at the day before the current fiscal year and walks back one fiscal year
                // per loop. Example: a current year of 2024 and a range from 2022-03-01 to
                // 2024-06-30 gives entries for 2023-12-31 and 2022-12-31, then stops at
                // 2021-12-31. The loop ends because GetFiscalYearStart keeps stepping back whole
                // years.
                DateTime fiscalYearStart = BTGL.GetFiscalYearStart(Context, new DateTime?(dateRange.End.Value));
                DateTime dateTime1 = fiscalYearStart.AddDays(-1.0);
                fiscalYearStart = BTGL.GetFiscalYearStart(Context, new DateTime?(dateTime1));
                while (range.Start.Value <= dateTime1)
                {
                    if (range.Include(new DateTime?(dateTime1), false))
                    {
                        Decimal amount = new Decimal();
                        DateRange range1 = new DateRange(new DateTime?(fiscalYearStart), new DateTime?(dateTime1));
                        GLTransaction glTransaction = new GLTransaction(Context);
                        glTransaction.TransDate = new DateTime?(dateTime1);
                        glTransaction.Description = string.Format(CoreStrings.TransFiscalYearEnd, (object)dateTime1.Year);
                        glTransaction.TransType = GLTransactionType.GL_Journal;
                        foreach (GLAccount account in glAccountCollection1)
                        {
                            Decimal balance = account.GetBalance(range1, GLBalanceKind.Credit);
                            // Accounts with a zero balance get no posting, and a year whose total
                            // is zero produces no transaction.
                            if (balance.AmountIsNotZero())
                            {
                                amount += balance;
                                glTransaction.ApplyAmount(account, balance, GLBalanceKind.Debit, true, false);
                            }
                        }
                        if (amount.AmountIsNotZero())
                        {
                            glTransaction.ApplyAmount(systemAccount, amount, GLBalanceKind.Credit, true, false);
                            glTransactionList.Add(glTransaction);
                        }
                    }
                    dateTime1 = fiscalYearStart.AddDays(-1.0);
                    fiscalYearStart = BTGL.GetFiscalYearStart(Context, new DateTime?(dateTime1));
                }
            }

            return glTransactionList;
        }

        /// <summary>
        /// Loads at most one transaction, sorted by TransDate ascending, and returns its date, or
        /// null when there are no transactions.
        /// </summary>
        public static DateTime? GetFirstTransactionDate(Context context)
        {
            GLTransactionCollection transactionCollection = new GLTransactionCollection(context);
            transactionCollection.SortDescriptor.Add(LedgerEntity.GLTransaction, GLTransactionAttributes.TransDate, SortOrder.Ascending, SortNullOptions.Default);
            transactionCollection.MaxCount = new int?(1);
            transactionCollection.Load();
            if (Enumerable.Any<GLTransaction>(transactionCollection))
                return transactionCollection.First<GLTransaction>().TransDate;
            return new DateTime?();
        }

        /// <summary>
        /// Mirror of GetFirstTransactionDate sorted descending, giving the latest TransDate or
        /// null.
        /// </summary>
        public static DateTime? GetLastTransactionDate(Context context)
        {
            GLTransactionCollection transactionCollection = new GLTransactionCollection(context);
            transactionCollection.SortDescriptor.Add(LedgerEntity.GLTransaction, GLTransactionAttributes.TransDate, SortOrder.Descending, SortNullOptions.Default);
            transactionCollection.MaxCount = new int?(1);
            transactionCollection.Load();
            if (Enumerable.Any<GLTransaction>(transactionCollection))
                return transactionCollection.First<GLTransaction>().TransDate;
            return new DateTime?();
        }

        /// <summary>
        /// Joins the bank number, branch number and folio with dashes, skipping null or empty
        /// parts, so A, empty and C give "A-C". A null info gives an empty string.
        /// </summary>
        public static string GetFolio(BankAccountInfo bi)
        {
            if (bi == null)
                return "";

            string str = "";
            if (bi != null)
            {
                string[] strArray = new string[3]
                {
                    bi.BankNumber,
                    bi.SuccursalNumber,
                    bi.Folio
                };
                str = string.Join<string>("-", ((IEnumerable<string>)strArray).Where<string>((Func<string, bool>)(x => !string.IsNullOrEmpty(x))).ToArray<string>());
            }
            return str;
        }

        /// <summary>
        /// An account whose sub-category metadata is not a BankAccountInfo gets an empty folio
        /// through the null check above.
        /// </summary>
        public static string GetFolio(GLAccount account)
        {
            if (account == null)
                return "";
            return BTGL.GetFolio(account.SubCategoryMetaData as BankAccountInfo);
        }

        /// <summary>
        /// Gives "number name", adding " (folio)" only when the folio is non-empty; a null account
        /// gives an empty string.
        /// </summary>
        public static string GetNoAndFolio(GLAccount account)
        {
            if (account == null)
                return "";
            string str = account.Number + " " + account.Name.ToString();
            string folio = BTGL.GetFolio(account);
            if (!string.IsNullOrEmpty(folio))
                str = str + " (" + folio + ")";

            return str;
        }

        /// <summary>
        /// True for an empty sequence; otherwise false as soon as any system id has no mapped
        /// account in the cached lookup.
        /// </summary>
        public static bool ValidSystemAccounts(Context context, IEnumerable<int> system_ids)
        {
            if (system_ids.Any())
            {
                foreach (int index in system_ids)
                {
                    if (BTGL.GetSystemAccountId(context, index, new int?()) == 0)
                        return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Opening transactions may be edited only with the permission and while the ledger module
        /// has no fiscal year history, that is, before any year has been closed. A missing ledger
        /// module gives false.
        /// </summary>
        public static bool AllowEditOpeningTransactions(Context context)
        {
            if (!Singleton<PermissionManager>.Instance.HasAccess(-1301, 1, context))
                return false;
            LedgerModule ledgerModule = LedgerModule.GetLedgerModule(context);
            if (ledgerModule != null)
            {
                List<DateRange> fiscalYearHistory = ledgerModule.GetFiscalYearHistory();
                if (fiscalYearHistory == null || !fiscalYearHistory.Any())
                    return true;
            }
            return false;
        }

        public static int[] GetReservedAccountIds(Context context)
        {
            // These system ids mark accounts that journals may not touch without the extra
            // permission checked in CanVoidTransaction.
            int[] systemIds = new int[8]
            {
                500,
                501,
                104,
                102,
                103,
                200,
                301,
                201
            };
            List<int> results = new List<int>(systemIds.Length);
            foreach (int systemId in systemIds)
            {
                // Each system id may map to several accounts, so all of them are gathered, and
                // Distinct removes ids shared by more than one system id.
                int[] subResults = GetAllSystemAccountIds(context, systemId);
                if (subResults != null && subResults.Any())
                    results.AddRange(subResults);
            }

            return results.Distinct<int>().ToArray<int>();
        }
    }
}
