/*
 * Holds the static business rules for share register transactions. It sets up a new transaction by
 * its operation type, picks the debit and credit accounts, builds the certificate operations that
 * record how much each existing certificate gives up, and bounds quantities and dates. It also
 * decides whether a stored transaction may be edited or deleted. Most rules branch on the
 * operation through the static classifiers IsEmission, IsTransfert, IsPurchase, IsConversion,
 * IsBalancing and IsCapitalActionMod. Database reads use Criteria built against the corporate
 * entities, and exclude the transaction's own Id so it does not match itself. The class also
 * builds report labels, runs search and filter sync, and rebuilds the indexed transaction records
 * in batches.
 */
namespace OBVATO.Core.BusinessTools
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using OBVATO.Core.Corporate.DataObjects;
    using OBVATO.Core.DataObjects;
    using OBVATO.Core.DataAccess;
    using OBVATO.Core.Filter;
    using JU = OBVATO.Utilities;
    using OBVATO.Core.Utils;
    using OBVATO.Utilities.Helpers;

    public class BTShareTransaction
    {
        /// <summary>
        /// Initialize transaction according to its operation type.
        /// </summary>
        public static void Initialize(ShareTransaction transaction, Context context)
        {
            // Each step is independent and keyed only on the operation. Calling this twice on the
            // same transaction sets the transfer number and zeroes the quantities again, but an
            // issued certificate already attached is kept. The transfer number is the
            // corporation's ShareTransfertNextNumber turned into text.
            if (transaction.IsTransfert())
            {
                transaction.TransfertNumber = transaction.Corporation.ShareTransfertNextNumber.ToString();
            }

            if (transaction.Operation != ShareOperations.Note && transaction.CertificateIssued == null)
            {
                // Notes never get an issued certificate. Every other operation gets a new blank
                // one, unless one is already attached.
                transaction.CertificateIssued = new ShareCertificate(context);
            }

            if (transaction.Operation == ShareOperations.Split || transaction.Operation == ShareOperations.ReverseSplit)
            {
                transaction.Ratio = new JU.Fraction(1); // base the ratio to 1
            }

            // If it's a note, we ant to avoid debit or credit.
            if (transaction.Operation == ShareOperations.Note || transaction.IsConversion() 
                    || transaction.IsCapitalActionMod())
            {
                // The chained assignment sets CreditedQuantity to 0 and then DebitedQuantity to
                // the same value. Conversions and capital action increases or decreases are zeroed
                // here as well, not only notes.
                transaction.DebitedQuantity = transaction.CreditedQuantity = 0;
            }
        }

        /// <summary>
        /// Create a transaction of type stock balance from giving transaction.
        /// </summary>
        /// <param name="transaction">The origine of the stock balance.</param>
        /// <param name="corpoInfo">Current corpo informations.</param>
        /// <param name="context">Current context.</param>
        /// <returns>Return the new stock balannce transaction.</returns>
        public static ShareTransaction CreateStockBalance(ShareTransaction transaction, CorporationInfo corpoInfo, Context context)
        {
            // The new stock balance keeps the source transaction's date. It stores the source Id
            // in LinkedTransactionId, which IsLinkedParent and CanDeleteTransaction follow and
            // which GetAllowedDateRange queries on.
            ShareTransaction balanceTransaction = new ShareTransaction(ShareOperations.StockBalance, corpoInfo, context);

            balanceTransaction.DebitAccount = transaction.DebitAccount;
            balanceTransaction.CreditAccount = transaction.DebitAccount;

            balanceTransaction.Date = transaction.Date;
            // The issued certificate points back to the new transaction through IssuedFrom.
            // CanAddToCertificateOperations and InitializeQuantity later read that transaction's
            // date and credited quantity through this link.
            balanceTransaction.CertificateIssued = new ShareCertificate(context);
            balanceTransaction.CertificateIssued.IssuedFrom = balanceTransaction;
            balanceTransaction.LinkedTransactionId = transaction.Id;

            balanceTransaction.CreditAccount.Category.Refresh();
            // The certificate number comes from GetNextCertificate on the category of the account
            // assigned above. Refresh is called on that category first.
            balanceTransaction.CertificateIssued.Number = balanceTransaction.CreditAccount.Category.GetNextCertificate();

            return balanceTransaction;
        }

        /// <summary>
        /// Initialize and update certificate operation from stock balance.
        /// </summary>
        /// <param name="shareTransaction">Transaction of type stockbalance.</param>
        /// <param name="context">Context.</param>
        public static void InitializeAndUpdateCertificateOperationsFromStockBalance(ShareTransaction shareTransaction, Context context)
        {
            // Only canceled certificates are considered here (canceledOnly is true).
            // CanAddToCertificateOperations admits a canceled certificate only for a balancing
            // transaction whose certificate still has a nonzero balance. So this reconciles a
            // stock balance's operations against the canceled certificates that still hold shares.
            List<ShareCertificate> availableCertificates = GetAvailableCertificates(shareTransaction, true);
            // Existing operations are indexed by certificate Id, and ToDictionary throws
            // ArgumentException if two operations share a certificate. Each certificate that is
            // still available takes its entry out of the dictionary. The entries left at the end
            // belong to operations whose certificate no longer qualifies.
            Dictionary<int, CertificateOperation> certificates = shareTransaction.CertificateOperations.ToDictionary(x => x.Certificate.Id);
            CertificateOperationCollection certificateOperations = shareTransaction.CertificateOperations;
            foreach (ShareCertificate certificate in availableCertificates)
            {
                CertificateOperation certificateOperation = null;

                // Example: existing operations on certificates 3 and 7, available certificates 7
                // and 9. The operation for 7 is kept with its current quantity. A new operation
                // for 9 is created with the quantity from InitializeQuantity. The operation for 3
                // is left in the dictionary and removed by the final loop.
                if (certificates.TryGetValue(certificate.Id, out certificateOperation))
                {
                    certificates.Remove(certificate.Id);
                }
                else
                {
                    certificateOperation = new CertificateOperation(context)
                    {
                        Certificate = certificate,
                        Transaction = shareTransaction,
                        Quantity = InitializeQuantity(shareTransaction, certificate)
                    };

                    certificateOperations.Add(certificateOperation);
                }

                // Both reused and new operations are added to the certificate's own operation
                // list, so the certificate side sees the operation as well as the transaction
                // side.
                certificate.CertificateOperationsFromCertificate.Add(certificateOperation);
            }

            // remove all other myCertificate operation (without balance, ...)
            foreach (CertificateOperation operation in certificates.Values)
            {
                // The loop walks the dictionary's values, so removing from certificateOperations
                // does not change the sequence being enumerated.
                certificateOperations.Remove(operation);
            }
        }

        /// <summary>
        /// Get all available certificates (from all the account avalaible certificates).
        /// </summary>
        public static List<ShareCertificate> GetAvailableCertificates(ShareTransaction shareTransaction, bool canceledOnly = false)
        {
            // The result is an empty list, not null, when there is no debit account, or when the
            // transaction is an emission, a capital action change or a note. Otherwise each
            // certificate of the debit account is kept, in the account's own order, if
            // CanAddToCertificateOperations accepts it with the given canceledOnly flag.
            List<ShareCertificate> availableCertificates = new List<ShareCertificate>();

            if (shareTransaction.DebitAccount == null)
            {
                return availableCertificates;
            }

            if (shareTransaction.IsEmission() || shareTransaction.IsCapitalActionMod() || 
                    shareTransaction.Operation == ShareOperations.Note)
            {
                return availableCertificates;
            }

            foreach (ShareCertificate certificate in shareTransaction.DebitAccount.Certificates)
            {
                if (CanAddToCertificateOperations(shareTransaction, certificate, canceledOnly))
                {
                    availableCertificates.Add(certificate);
                }
            }

            return availableCertificates;
        }

        /// <summary>
        /// Update debited account and sync according to the debited shareholder and debited category.
        /// </summary>
        public static void SyncDebitedAccount(ShareTransaction shareTransaction, CorpoActor debitedShareholder, ShareCategory debitedCategory, IList certificates, Context context)
        {
            // Nothing changes when the category is null, so an earlier DebitAccount stays as it
            // was. With a category, emissions and capital action changes go through GetAccount
            // even without a shareholder, which then returns the category's own account. A given
            // shareholder selects or creates that shareholder's account. Otherwise the debit
            // account is cleared, so for example a transfer with no debited shareholder yet ends
            // with DebitAccount null and GetAvailableCertificates returns nothing.
            if (debitedCategory != null)
            {
                if (shareTransaction.IsEmission() || shareTransaction.IsCapitalActionMod() || debitedShareholder != null)
                {
                    // If is emission, we don't have a shareholder then we take the category account.
                    shareTransaction.DebitAccount = GetAccount(debitedShareholder, debitedCategory, context);
                }
                else if (debitedShareholder == null)
                {
                    shareTransaction.DebitAccount = null;
                }
            }
        }

        /// <summary>
        /// Update credited account and sync according to the credited shareholder and credited category.
        /// </summary>
        public static void SyncCreditedAccount(ShareTransaction shareTransaction, CorpoActor creditedShareholder, ShareCategory creditedCategory, Context context)
        {
            // Mirror of SyncDebitedAccount for the credit side. Here purchases and capital action
            // changes are the operations that may fall back to the category's own account when no
            // shareholder is given; a null category leaves CreditAccount untouched.
            if (creditedCategory != null)
            {
                if (shareTransaction.IsPurchase() || shareTransaction.IsCapitalActionMod() || creditedShareholder != null)
                {
                    // If is a purchase, we don't have a shareholder then we take the category account.
                    shareTransaction.CreditAccount = GetAccount(creditedShareholder, creditedCategory, context);
                }
                else if (creditedShareholder == null)
                {
                    shareTransaction.CreditAccount = null;
                }
            }
        }


        // from form
        /// <summary>
        /// For certificate operation view add a single certificate.
        /// </summary>
        public static void AddAvailableCertificate(ShareTransaction shareTransaction, IList certificates, Context context, bool canceledOnly = false)
        {
            // Uses the same certificate filter as GetAvailableCertificates but checks only that a
            // debit account is set, not the operation kind. Unlike
            // InitializeAndUpdateCertificateOperationsFromStockBalance, it does not look at
            // operations already in the list or on the transaction. Each call builds a fresh
            // operation for every accepted certificate and appends it to the given list.
            if (shareTransaction.DebitAccount != null)
            {
                // First we need to fill account for reconciliation
                foreach (ShareCertificate certificate in shareTransaction.DebitAccount.Certificates)
                {
                    if (CanAddToCertificateOperations(shareTransaction, certificate, canceledOnly))
                    {
                        CertificateOperation operation = new CertificateOperation(context)
                        {
                            Certificate = certificate,
                            Transaction = shareTransaction,
                            Quantity = InitializeQuantity(shareTransaction, certificate)
                        };

                        certificates.Add(operation);

                        // The new operation is also added to the certificate's own list, linking
                        // both sides as soon as it is created.
                        certificate.CertificateOperationsFromCertificate.Add(operation);
                    }
                }
            }
        }

        /// <summary>
        /// Get the maximum number of shares available.
        /// </summary>
        public static decimal? GetMaximumNumberOfShares(ShareTransaction shareTransaction)
        {
            // Null means no limit is known. That is the result with no transaction, no debit
            // account, an emission whose debit category has no authorized quantity, or an
            // operation not handled below. Emissions are capped by the debit category's available
            // shares, and transfers and purchases by the debit account's current balance.
            decimal? maximumShares = null;

            // To allow a transfert, a transmission or a purchase, the shareholder to withdraw most own the shares.
            if (shareTransaction != null && shareTransaction.DebitAccount != null)
            {

                if (shareTransaction.IsEmission())
                {
                    if (shareTransaction.DebitAccount.Category.AuthorizedQuantity != null)
                    {
                        maximumShares = shareTransaction.DebitAccount.Category.AvailableShares;

                    }
                }

                // For a conversion the cap is the smaller of the debit balance and the credited
                // category's available shares. Example: a balance of 100 with 40 available gives
                // 40, and with 150 available it gives 100. A conversion without a credit account
                // gets no cap.
                if (shareTransaction.IsTransfert() || shareTransaction.IsPurchase())
                {
                    maximumShares = shareTransaction.DebitAccount.SharesBalance;
                }
                else if (shareTransaction.IsConversion() && shareTransaction.CreditAccount != null)
                {
                    // if have open places on the created category, you can't create more shares, so the maximum is the available places on the credited category.
                    maximumShares = shareTransaction.DebitAccount.SharesBalance < shareTransaction.CreditAccount.Category.AvailableShares ?
                        shareTransaction.DebitAccount.SharesBalance : shareTransaction.CreditAccount.Category.AvailableShares;
                }
            }

            return maximumShares;
        }

        /// <summary>
        /// Adjust the transaction according to the corresponding certificate operations.
        /// </summary>
        /// <param name="shareTransaction">Transaction to adjust.</param>
        /// <param name="byRemoving">the trigger with the state of the quantity cell inside the certificate operation.</param>
        public static void AdjustCertificateOperation(ShareTransaction shareTransaction, bool byRemoving = true)
        {
            // GetOrCreateValue gives each transaction its own stash of removed operations, so
            // edits on different transactions do not mix. Example: operations with quantities 5, 0
            // and 0. A call with byRemoving true stashes and removes both zero ones. A later call
            // with false appends them back after the 5 and empties the stash.
            List<CertificateOperation> nonCertificateOperation = nonCertificateOperations.GetOrCreateValue(shareTransaction);
            if (byRemoving)
            {
                if (shareTransaction.CertificateOperations.Count > 0)
                {
                    // The stash is cleared only when the transaction has operations. With none, an
                    // earlier stash survives for a later restore.
                    nonCertificateOperation.Clear();
                    foreach (CertificateOperation certificate in shareTransaction.CertificateOperations)
                    {
                        if (certificate.Quantity == 0)
                        {
                            nonCertificateOperation.Add(certificate);
                        }
                    }


                    // Zero-quantity operations are collected in the first loop and removed in this
                    // second one, so the collection is not changed while it is being enumerated.
                    foreach (CertificateOperation certiOpe in nonCertificateOperation)
                    {
                        shareTransaction.CertificateOperations.Remove(certiOpe);
                    }
                }
            }
            else
            {
                if (nonCertificateOperation.Count > 0)
                {
                    foreach (CertificateOperation cancelCertificate in nonCertificateOperation)
                    {
                        // An operation already back in the collection is skipped, so repeated
                        // restore calls do not add it twice.
                        if (!shareTransaction.CertificateOperations.Any(x => x == cancelCertificate))
                        {
                            shareTransaction.CertificateOperations.Add(cancelCertificate);
                        }
                    }

                    nonCertificateOperation.Clear();
                }
            }

            // No adjustment is made for other cases.
        }

        /// <summary>
        /// Check if the quantity of certificate operations can be modified by user directly or not.
        /// </summary>
        public static bool CanModifyCertificateOperationQty(ShareTransaction shareTransaction)
        {
            // Returns false for exactly the operations where InitializeQuantity fills in a default
            // quantity from the certificate. These are the four balancing operations listed in
            // IsBalancing plus split and reverse split. For every other operation the default
            // quantity is 0 and the user types it in.
            return shareTransaction.Operation != ShareOperations.Consolidation
                && shareTransaction.Operation != ShareOperations.CertificateReplacement
                && shareTransaction.Operation != ShareOperations.CertificateReplacementFromLoss
                && shareTransaction.Operation != ShareOperations.StockBalance &&
                shareTransaction.Operation != ShareOperations.Split && shareTransaction.Operation != ShareOperations.ReverseSplit;
        }

        /// <summary>
        /// Get last share operation for category  concerning the ShareTransaction operation before a specific date.
        /// </summary>
        public static decimal? GetPreviousConsiderationPerShare(ShareTransaction shareTransaction, ShareCategory debitedCategory, ShareCategory creditedCategory, Context context)
        {
            // The database query covers only the calendar day of the transaction date, from
            // midnight inclusive to the next midnight exclusive, within the same corporation. Null
            // comes back when the date is missing or the operation is not a purchase, emission or
            // transfer.
            decimal? lastConsideration = null;

            if (shareTransaction.Date != null && (shareTransaction.IsPurchase() || shareTransaction.IsEmission() || shareTransaction.IsTransfert()))
            {
                // Emissions are matched on the debit category and purchases and transfers on the
                // credit category. The same side is read from each loaded transaction below. The
                // category argument for the chosen side must be non-null.
                int categoryId = shareTransaction.IsEmission() ? debitedCategory.Id : creditedCategory.Id;

                ShareTransactionCollection shareTransactionCollection = new ShareTransactionCollection(context);

                Criteria criteria = new Criteria();
                criteria.Add(new Criterion(CorporateEntities.ShareTransaction, ShareTransactionAttributes.CorporationId, shareTransaction.CorporationId), Criteria.LogicalOperartors.And);
                criteria.Add(new Criterion(CorporateEntities.ShareTransaction, ShareTransactionAttributes.Date, shareTransaction.Date.Value.Date, Criterion.Operators.GreaterThanOrEqual), Criteria.LogicalOperartors.And);
                criteria.Add(new Criterion(CorporateEntities.ShareTransaction, ShareTransactionAttributes.Date, shareTransaction.Date.Value.Date.AddDays(1), Criterion.Operators.LessThan), Criteria.LogicalOperartors.And);

                // A saved transaction is excluded from the query so it cannot find its own
                // consideration.
                if (!shareTransaction.IsNew)
                {
                    criteria.Add(new Criterion(CorporateEntities.ShareTransaction, StandardAttributes.Id, shareTransaction.Id, Criterion.Operators.NotEqual), Criteria.LogicalOperartors.And);
                }

                // Sorting by creation time makes the last match in the loop the most recently
                // created transaction of that day.
                shareTransactionCollection.SortDescriptor.Add(CorporateEntities.ShareTransaction, TrackingAttributes.CreatedOn, SortOrder.Ascending, SortNullOptions.Default);
                shareTransactionCollection.Load(criteria);

                if (shareTransactionCollection.Any())
                {
                    // Loaded transactions that are not emissions, purchases or transfers are
                    // ignored. Each remaining one is expected to have its account on the compared
                    // side set, since its CategoryId is read directly.
                    foreach (ShareTransaction trans in shareTransactionCollection.Where(x => x.IsEmission() || x.IsPurchase() || x.IsTransfert()))
                    {
                        if ((shareTransaction.IsEmission() ? trans.DebitAccount.CategoryId : trans.CreditAccount.CategoryId) == categoryId)
                        {
                            // Example: same-day matches created with 10 and then 12. If this
                            // transaction's own consideration is 10, 10 is returned at once. If it
                            // is 15 or null, the loop runs on and returns 12. With no matching
                            // transaction the result is null.
                            if (shareTransaction.ConsiderationPerShare != null && shareTransaction.ConsiderationPerShare == trans.ConsiderationPerShare)
                            {
                                return shareTransaction.ConsiderationPerShare;
                            }

                            lastConsideration = trans.ConsiderationPerShare;
                        }
                    }
                }
            }

            return lastConsideration;
        }

        public static decimal? GetPreviousConsiderationPerShare(Context context, int corporationId, DateTime? date,
            ShareOperations operation, int? debitedCategoryId, int? creditedCategoryId, decimal? considerationPerShare)
        {
            // Same search as the overload that takes a transaction, but built from plain values.
            // It returns null when the category id for the chosen side is null. No transaction Id
            // is excluded, so a saved transaction on that day can match its own stored value.
            decimal? lastConsideration = null;

            if (date != null && (IsPurchase(operation) || IsEmission(operation) || IsTransfert(operation)))
            {
                int? categoryId = IsEmission(operation) ? debitedCategoryId : creditedCategoryId;
                if (categoryId != null)
                {
                    var shareTransactionCollection = new ShareTransactionCollection(context);

                    var criteria = new Criteria();
                    criteria.Add(new Criterion(CorporateEntities.ShareTransaction, ShareTransactionAttributes.CorporationId, corporationId), Criteria.LogicalOperartors.And);
                    criteria.Add(new Criterion(CorporateEntities.ShareTransaction, ShareTransactionAttributes.Date, date.Value.Date, Criterion.Operators.GreaterThanOrEqual), Criteria.LogicalOperartors.And);
                    criteria.Add(new Criterion(CorporateEntities.ShareTransaction, ShareTransactionAttributes.Date, date.Value.Date.AddDays(1), Criterion.Operators.LessThan), Criteria.LogicalOperartors.And);

                    shareTransactionCollection.SortDescriptor.Add(CorporateEntities.ShareTransaction,
                        TrackingAttributes.CreatedOn, SortOrder.Ascending, SortNullOptions.Default);
                    shareTransactionCollection.Load(criteria);

                    if (shareTransactionCollection.Any())
                    {
                        foreach (ShareTransaction trans in shareTransactionCollection.Where(x => x.IsEmission() || x.IsPurchase() || x.IsTransfert()))
                        {
                            if ((IsEmission(operation) ? trans.DebitAccount.CategoryId : trans.CreditAccount.CategoryId) == categoryId)
                            {
                                if (considerationPerShare != null && considerationPerShare == trans.ConsiderationPerShare)
                                {
                                    return considerationPerShare;
                                }

                                lastConsideration = trans.ConsiderationPerShare;
                            }
                        }
                    }
                }
            }

            return lastConsideration;
        }

        public static bool IsEmission(ShareOperations operation)
        {
            // Six operations count as emissions. The plain-value overload of
            // GetPreviousConsiderationPerShare uses this list to compare on the debit category.
            return operation == ShareOperations.Emission ||
                operation == ShareOperations.Allocation ||
                operation == ShareOperations.BalanceInitialization ||
                operation == ShareOperations.Rolling ||
                operation == ShareOperations.Crystallization ||
                operation == ShareOperations.CallForPayment;
        }

        public static bool IsTransfert(ShareOperations operation)
        {
            // Three operations count as transfers. Together with IsEmission's six they make up
            // PayingOperations exactly.
            return operation == ShareOperations.Transfert ||
                operation == ShareOperations.Transmission ||
                operation == ShareOperations.ChangeRegisteredHolder;
        }

        public static List<int> GetConversionOperationTypes()
        {
            // A new list is built on each call, so a caller may change the returned list without
            // affecting others. Its four members plus split and reverse split are what
            // IsConversion accepts.
            return new List<int>() { (int)ShareOperations.Conversion, (int)ShareOperations.Exchange,
                (int)ShareOperations.Modification, (int)ShareOperations.Redesignation };
        }

        public static bool IsConversion(ShareOperations operation)
        {
            return GetConversionOperationTypes().Any(x => x == (int)operation) ||
                operation == ShareOperations.Split ||
                operation == ShareOperations.ReverseSplit;
        }

        /// <summary>
        /// Holds the six IsEmission operations followed by the three IsTransfert operations, as
        /// ints in the same form as the transTypeAllowed list that GetCalculatedAmountPerAction
        /// accepts.
        /// </summary>
        public static int[] PayingOperations = 
        { 
            (int)ShareOperations.Emission, 
            (int)ShareOperations.Allocation, 
            (int)ShareOperations.BalanceInitialization, 
            (int)ShareOperations.Rolling, 
            (int)ShareOperations.Transfert, 
            (int)ShareOperations.Crystallization, 
            (int)ShareOperations.CallForPayment, 
            (int)ShareOperations.Transmission,
            (int)ShareOperations.ChangeRegisteredHolder
        };

        /// <summary>
        /// Zero-quantity operations removed by AdjustCertificateOperation, kept per transaction so
        /// that a later call with byRemoving false puts them back on the same transaction.
        /// </summary>
        private static readonly ConditionalWeakTable<ShareTransaction, List<CertificateOperation>> nonCertificateOperations =
            new ConditionalWeakTable<ShareTransaction, List<CertificateOperation>>();

        public static bool IsPurchase(ShareOperations operation)
        {
            // Four operations count as purchases. Cancellation is among them here, although
            // GetShareTransactionDetailLabel gives it a single entry with an empty key rather than
            // a shareholder entry.
            return operation == ShareOperations.Purchase ||
                operation == ShareOperations.ShareholderRedemption ||
                operation == ShareOperations.CompanyRedemption ||
                operation == ShareOperations.Cancellation;
        }

        public static bool IsBalancing(ShareOperations operation)
        {
            // The same four operations for which InitializeQuantity takes a canceled certificate's
            // remaining balance, and for which CanAddToCertificateOperations admits canceled
            // certificates.
            return operation == ShareOperations.Consolidation || operation == ShareOperations.CertificateReplacement ||
                operation == ShareOperations.CertificateReplacementFromLoss || operation == ShareOperations.StockBalance;
        }

        public static bool IsCapitalActionMod(ShareOperations operation)
        {
            // Only increase and decrease count. Initialize zeroes both debit and credit quantities
            // for them.
            return operation == ShareOperations.CapitalActionIncrease || operation == ShareOperations.CapitalActionDecrease;
        }

        /// <summary>
        /// List of operations targeted by capital actions.
        /// </summary>
        /// <returns>Return a list of operation types.</returns>
        public static List<int> CapitalActionCibledOperation()
        {
            return new List<int>()
            {
                (int)ShareOperations.Emission,
                (int)ShareOperations.Transfert,
                (int)ShareOperations.Allocation,
                (int)ShareOperations.BalanceInitialization,
                (int)ShareOperations.Rolling,
                (int)ShareOperations.Conversion,
                (int)ShareOperations.Exchange,
                (int)ShareOperations.Modification,
                (int)ShareOperations.Redesignation,
                (int)ShareOperations.Purchase,
                (int)ShareOperations.ShareholderRedemption,
                (int)ShareOperations.CompanyRedemption,
                (int)ShareOperations.Cancellation,
                (int)ShareOperations.Conversion,
                (int)ShareOperations.Split,
                (int)ShareOperations.ReverseSplit
            };
        }

        /// <summary>
        /// Get the account according to the given shareholder and the given category.
        /// If shareholder is null then return the account with the corresponding category.
        /// </summary>
        public static ShareAccount GetAccount(CorpoActor shareHolder, ShareCategory shareCategory, Context context)
        {
            // With a shareholder, the first of their accounts whose category equals shareCategory
            // is returned. If there is none, a new account is built with the category and
            // shareholder set. With a null shareholder, the category's own account is returned, so
            // shareCategory must then be non-null.
            ShareAccount account = null;

            if (shareHolder != null)
            {
                account = GetShareAccount(shareHolder, shareCategory);

                if (account == null)
                {
                    account = new ShareAccount(context);
                    account.Category = shareCategory;
                    account.CorpoActorRef = shareHolder;
                }
            }
            else
            {
                account = shareCategory.Account;
            }

            return account;
        }

        /// <summary>
        /// Get the balance corresponding to the shareholder and the category.
        /// </summary>
        public static decimal GetSharesBalance(CorpoActor shareHolder, ShareCategory category)
        {
            // A shareholder with no account in the category reads as 0, so the caller cannot tell
            // a missing account from an empty one.
            ShareAccount account = GetShareAccount(shareHolder, category);

            if (account == null)
            {
                return 0;
            }

            return account.SharesBalance;
        }

        /// <summary>
        /// Get share account for shareholder and category.
        /// </summary>
        private static ShareAccount GetShareAccount(CorpoActor shareholder, ShareCategory shareCategory)
        {
            // Linear scan using Equals on the category. If several accounts share a category the
            // first wins, and null comes back when none matches. The shareholder must be non-null.
            foreach (ShareAccount account in shareholder.Accounts)
            {
                if (account.Category.Equals(shareCategory))
                {
                    return account;
                }
            }

            return null;
        }

        /// <summary>
        /// Determine if the certificate can be shown in certificate operations.
        /// </summary>
        private static bool CanAddToCertificateOperations(ShareTransaction shareTransaction, ShareCertificate certificate, bool canceledOnly = false)
        {
            // Decision table. A canceled certificate passes only for a balancing transaction with
            // a nonzero balance. A certificate that is not canceled is rejected when canceledOnly
            // is set. Everything that gets through then faces the date check. Example: canceled
            // certificate, stock balance, balance 0 gives false; the same with balance 30 goes on
            // to the date check.
            if (certificate.IsCanceled)
            {
                if (!shareTransaction.IsBalancing() || certificate.Balance == 0)
                {
                    return false;
                }
            }
            else if (canceledOnly)
            {
                return false;
            }

            // A null transaction date skips this check. A null issue date also passes, because a
            // lifted comparison with null evaluates to false.
            if (shareTransaction.Date != null && certificate.IssuedFrom.Date > shareTransaction.Date)
            {
                // A certificate issued after the transaction date cannot be used by it.
                return false;
            }

            return true;
        }

        /// <summary>
        /// Gets if the certificate operation with the given certificate is in the given share transaction.
        /// </summary>
        private static bool IsInCertificateOperations(ShareTransaction shareTransaction, ShareCertificate certificate)
        {
            // Matches on certificate Id rather than object reference, so a different loaded copy
            // of the same certificate still counts.
            foreach (CertificateOperation certificateOperation in shareTransaction.CertificateOperations)
            {
                if (certificateOperation.Certificate.Id == certificate.Id)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Init the quantity of the certificate operation according to the share transaction and its operation type.
        /// </summary>
        public static decimal InitializeQuantity(ShareTransaction shareTransaction, ShareCertificate certificate)
        {
            // For certain operation, the entire certificate is cancel and is replace by new ones.
            if (shareTransaction.Operation == ShareOperations.Split || shareTransaction.Operation == ShareOperations.ReverseSplit)
            {
                // Split and reverse split only use the quantity of the origin transaction.
                // The entire qty of myCertificate operation is cancel and a new certificate operation of the same qty is created for this new transaction.
                return certificate.IssuedFrom.CreditedQuantity;
            }
            else if (shareTransaction.Operation == ShareOperations.Consolidation || shareTransaction.Operation == ShareOperations.CertificateReplacement ||
                shareTransaction.Operation == ShareOperations.CertificateReplacementFromLoss || shareTransaction.Operation == ShareOperations.StockBalance)
            {
                // Example for a stock balance: a certificate issued with 100 shares and since
                // canceled with 30 left gets 30, and one not canceled gets its full 100. Split and
                // reverse split always take the issuing transaction's credited quantity, whether
                // canceled or not. Any other operation starts at 0.
                if (certificate.IsCanceled)
                {
                    return certificate.Balance;
                }
                else
                {
                    return certificate.IssuedFrom.CreditedQuantity;
                }
            }
            else
            {
                // By default, no quantity.
                return 0;
            }
        }

        /// <summary>
        /// Check if the share transaction editing mode must be reduced.
        /// It can concern the case when transaction is a note or when it is a certificate replacement.
        /// </summary>
        /// <param name="transactionId">TransactionId of the current notary act (can be null if unsaved notary act).</param>
        /// <param name="context">Copy of the context of the ShareTransactionForm.</param>
        /// <returns>Returns true if edit Transaction must be in reduced to the issue mode or false otherwise.</returns>
        public static bool CanEditTransaction(int transactionId, Context context)
        {
            // Loads a new copy of the transaction by id, so unsaved changes held by the caller are
            // not seen. Only a stored Note gives true. A failed load and every other operation
            // give false.
            bool canOnlyEditIssueData = false;

            // Load the corresponding transaction
            ShareTransaction transaction = new ShareTransaction(transactionId, context);
            if (transaction.Load() != Status.Success)
            {
                return false;
            }

            if (transaction.Operation == ShareOperations.Note)
            {
                canOnlyEditIssueData = true;
            }

            return canOnlyEditIssueData;
        }

        /// <summary>
        /// Check if a transaction can be delete.
        /// The transaction can't be delete if :
        ///  - at least one beneficiary is not itself canceled by an subsequent entry.
        ///  - the certificate issued will be use in a subsequent entry.
        /// </summary>
        /// <param name="shareTransaction">The transaction to check.</param>
        /// <returns>Returns true if the transaction can be delete.</returns>
        public static bool CanDeleteTransaction(ShareTransaction shareTransaction)
        {
            // A null transaction gives false and a Note gives true at once. For other operations
            // the first test passes if there is no issued certificate, if it was never canceled,
            // or if it was canceled by a transaction that links back to this one through
            // LinkedTransactionRef.
            bool canDelete = false;

            if (shareTransaction == null)
            {
                return canDelete;
            }

            if (shareTransaction.Operation == ShareOperations.Note)
            {
                canDelete = true;
            }
            else
            {
                // To test if the transaction can be delete, we have to test if the result certificate was use in another subsequent transaction.
                if (shareTransaction.CertificateIssued != null)
                {
                    if (shareTransaction.CertificateIssued.CanceledFrom == null || IsLinkedParent(shareTransaction.Id, shareTransaction.CertificateIssued.CanceledFrom))
                    {
                        canDelete = true;
                    }
                }
                else
                {
                    canDelete = true;
                }

                // if certificate issue can be delete, we need to check subsequent transaction
                if (canDelete)
                {
                    // A later use of any certificate this transaction consumes blocks deletion,
                    // unless the transaction making that use links back to this one. Later means a
                    // greater TransactionId than this transaction's Id. The first blocking
                    // operation ends the scan.
                    foreach (CertificateOperation operation in shareTransaction.CertificateOperations)
                    {
                        if (operation.Certificate.CertificateOperationsFromCertificate.Any(x => x.TransactionId > shareTransaction.Id && !IsLinkedParent(shareTransaction.Id, x.Transaction)))
                        {
                            canDelete = false;
                            break;
                        }
                    }
                }

                // if transaction can be delete, we try to delete myLinked transaction.
                if (canDelete && shareTransaction.LinkedTransactionId > 0 && shareTransaction.LinkedTransactionRef != null)
                {
                    // Deletion also depends on the linked parent transaction. A
                    // MultiConversionOperation parent always blocks. Any other parent must itself
                    // pass this whole check, recursively up the chain.
                    if (shareTransaction.LinkedTransactionRef.Operation == ShareOperations.MultiConversionOperation)
                    {
                        // We copied the transactionId into certificate operation. If we delete the linked transaction we can not retrived the theorical balance.
                        canDelete = false;
                    }
                    else
                    {
                        canDelete = CanDeleteTransaction(shareTransaction.LinkedTransactionRef);
                    }
                }
            }

            return canDelete;
        }

        private static bool IsLinkedParent(int parentId, ShareTransaction shareTransaction)
        {
            // Walks LinkedTransactionRef upward from the given transaction, and is true as soon as
            // a LinkedTransactionId equals parentId. Example: A has Id 5, B links to 5, and C
            // links to B. For C, C's link is B's Id and not 5, so the walk moves to B, whose link
            // is 5, giving true. A null transaction ends the walk with false.
            return shareTransaction != null && (shareTransaction.LinkedTransactionId == parentId || IsLinkedParent(parentId, shareTransaction.LinkedTransactionRef));
        }

        /// <summary>
        /// Check if the transaction with the given id can be delete.
        /// </summary>
        /// <param name="transactionId">Id of the transaction to check.</param>
        /// <param name="context">Current context.</param>
        /// <returns>Returns true if the transaction can be delete.</returns>
        public static bool CanDeleteTransaction(int transactionId, Context context)
        {
            // An id that fails to load counts as not deletable.
            ShareTransaction transaction = new ShareTransaction(transactionId, context);
            if (transaction.Load() != Status.Success)
            {
                return false;
            }

            return CanDeleteTransaction(transaction);
        }

        /// <summary>
        /// Provide possible range of dates (according to the limit start and end of the emission and the balance adjustment).
        /// </summary>
        /// <param name="shareTransaction"></param>
        /// <returns></returns>
        public static DateRange GetAllowedDateRange(ShareTransaction shareTransaction, Context context)
        {
            // Narrows a default DateRange with each constraint in turn: first the start and end of
            // the credit and then the debit category, when those accounts and categories are set.
            DateRange range = new DateRange();
            if (shareTransaction.CreditAccount != null && shareTransaction.CreditAccount.Category != null)
            {
                range.Intersect(new DateRange(shareTransaction.CreditAccount.Category.Start, shareTransaction.CreditAccount.Category.End));
            }
            if (shareTransaction.DebitAccount != null && shareTransaction.DebitAccount.Category != null)
            {
                range.Intersect(new DateRange(shareTransaction.DebitAccount.Category.Start, shareTransaction.DebitAccount.Category.End));
            }

            // Each certificate this transaction consumes sets a lower bound at its issuing
            // transaction's date, so the transaction cannot be dated before a certificate it uses.
            foreach (CertificateOperation operation in shareTransaction.CertificateOperations)
            {
                range.Intersect(new DateRange(start: operation.Certificate.IssuedFrom.Date, end: null));
            }

            if (shareTransaction.CertificateIssued != null)
            {
                // Each transaction that already uses the certificate this one issued sets an upper
                // bound at its own date.
                foreach (CertificateOperation operation in shareTransaction.CertificateIssued.CertificateOperationsFromCertificate)
                {
                    range.Intersect(new DateRange(start: null, end: operation.Transaction.Date));
                }
            }

            ShareTransactionCollection shareTransactionCollection = new ShareTransactionCollection(context);
            // Transactions whose LinkedTransactionId is this transaction's Id, such as a stock
            // balance made by CreateStockBalance, add upper bounds from the users of their issued
            // certificates too.
            shareTransactionCollection.Load(new Criterion(CorporateEntities.ShareTransaction, ShareTransactionAttributes.LinkedTransactionId, shareTransaction.Id));

            if (shareTransactionCollection.Any())
            {
                foreach (ShareTransaction trans in shareTransactionCollection)
                {
                    if (trans.CertificateIssued != null)
                    {
                        foreach (CertificateOperation operation in trans.CertificateIssued.CertificateOperationsFromCertificate)
                        {
                            range.Intersect(new DateRange(start: null, end: operation.Transaction.Date));
                        }
                    }
                }
            }

            return range;
        }

        public static bool CertificateNumberIsUsed(ShareCertificate certificate, Context context)
        {
            // A null certificate or an empty number is never reported as used. The query matches
            // on the number alone, and the checks below decide the result.
            if (certificate != null && !string.IsNullOrEmpty(certificate.Number))
            {
                ShareCertificateCollection collection = new ShareCertificateCollection(context);

                Criteria criteria = new Criteria();
                criteria.Add(new Criterion(CorporateEntities.ShareCertificate, ShareCertificateAttributes.Number, certificate.Number), Criteria.LogicalOperartors.And);

                // Example: the number is present on a certificate issued by this same saved
                // transaction, which gives false. If not, but it is present on a certificate whose
                // issuing transaction credits the same category, that gives true. If it appears
                // only in other categories, or the load fails, the result is false. The first
                // check wins, so a match on the certificate's own transaction hides a match
                // elsewhere in the category.
                if (collection.Load(criteria) == Status.Success)
                {
                    // special case: verify if the limit of the same transaction is used.
                    if (certificate.IssuedFrom.Id > 0 && collection.Any(x => x.IssuedFrom.Id == certificate.IssuedFrom.Id))
                    {
                        return false;
                    }

                    // special case: verify if the limit last certificate is used.
                    if (collection.Any(x => x.IssuedFrom.CreditAccount.CategoryId == certificate.IssuedFrom.CreditAccount.CategoryId))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Get a shareTransactionAggregate where the filter was shareTransaction.datetime lessThan or equal shareTransaction.Date 
        /// and operation type was a 'paying operation' and creditedaccount was equal to credited category of shareTransaction .
        /// </summary>
        /// <param name="context">BackendContext.</param>
        /// <param name="transaction">Share transaction of type paying operation wih personal data.</param>
        /// <param name="creditedCategory">Category credited by the share transaction.</param>
        /// <param name="transTypeAllowed">List of operation type supported.</param>
        /// <param name="includeCurrentTrans">With current transaction or not.</param>
        /// <returns></returns>
        public static ShareTransactionAggregate GetCalculatedAmountPerAction(ShareTransaction transaction,
                ShareCategory creditedCategory, Context context, bool includeCurrentTrans = false, List<int> transTypeAllowed = null)
        {
            // transaction.Date must be set, because Date.Value throws InvalidOperationException
            // otherwise. creditedCategory must be non-null.
            ShareTransactionAggregate shareTransAggregate = new ShareTransactionAggregate(context);

            {
                Criteria criteria = new Criteria();
                // The current transaction is left out unless includeCurrentTrans is true. A new
                // transaction adds no exclusion.
                if (!includeCurrentTrans && !transaction.IsNew)
                {
                    criteria.Add(new Criterion(CorporateEntities.ShareTransaction, StandardAttributes.Id, transaction.Id, Criterion.Operators.NotEqual), Criteria.LogicalOperartors.And);
                }

                // Add transaction type (paying operations).
                if (transTypeAllowed != null && transTypeAllowed.Count() > 0)
                {
                    // A null or empty transTypeAllowed adds no operation filter, so every
                    // operation type is aggregated.
                    criteria.Add(new Criterion(CorporateEntities.ShareTransaction, ShareTransactionAttributes.Operation,
                        transTypeAllowed.Select(x => x).ToArray(), Criterion.Operators.In), Criteria.LogicalOperartors.And);
                }

                criteria.Add(new Criterion(CorporateEntities.ShareAccount, ShareAccountAttributes.ShareCategoryId, creditedCategory.Id), Criteria.LogicalOperartors.And);
                // Unlike the day window in GetPreviousConsiderationPerShare, this bound compares
                // the full Date value including its time. Same-day transactions therefore count
                // only up to that time.
                criteria.Add(new Criterion(CorporateEntities.ShareTransaction, ShareTransactionAttributes.Date, transaction.Date.Value, Criterion.Operators.LessThanOrEqual), Criteria.LogicalOperartors.And);

                shareTransAggregate.Load(criteria);
            }

            return shareTransAggregate;
        }

        /// <summary>
        /// Check if the given transaction share number already exist.
        /// </summary>
        /// <param name="transferNumber">Share transaction transfer number to check</param>
        /// <param name="corporationId">Id of the corporation.</param>
        /// <param name="transactionId">Current transaction id.</param>
        /// <returns></returns>
        public static bool ShareTransferNumberAlreadyExist(string transferNumber, int corporationId, int transactionId, Context context)
        {
            // Counts transactions in the same corporation that carry the same transfer number. A
            // transactionId of 0 adds no exclusion, so any match counts. Only a count is queried.
            var shareCollection = new ShareTransactionCollection(context);

            var criteria = new Criteria();
            criteria.Add(
                new Criterion(CorporateEntities.ShareTransaction,
                                ShareTransactionAttributes.CorporationId, corporationId),
                Criteria.LogicalOperartors.And);
            criteria.Add(
                new Criterion(CorporateEntities.ShareTransaction,
                              ShareTransactionAttributes.TransfertNumber,
                              transferNumber), Criteria.LogicalOperartors.And);

            // avoid the current transaction
            if (transactionId != 0)
            {
                criteria.Add(
                    new Criterion(CorporateEntities.ShareTransaction, StandardAttributes.Id, transactionId,
                                  Criterion.Operators.NotEqual), Criteria.LogicalOperartors.And);
            }
            return shareCollection.QueryCount(criteria) > 0;
        }

        #region Reporting

        /// <summary>
        /// Gets a list of Keyvalue Pair containing share operations that need to occur on who and their details
        /// </summary>
        /// <param name="trans">The transaction in progress.</param>
        /// <param name="matter">The matter in the context where the select culture must be apply.</param>
        public static List<KeyValuePair<string, string>> GetShareTransactionDetailLabel(ShareTransaction trans, Matter matter)
        {
            // Labels are built under the UI culture of the matter's language. The culture code
            // "fr" is used when there is no matter or it has no language. CoreStrings values read
            // inside the block follow that culture.
            using (new JU.OverrideCurrentUICulture(ContextCultureInfoHelper.CreateCulture(trans.Context,
                matter != null && matter.Language != null ? matter.Language.Code : "fr")))
            {
                // Physical actors are shown as first and last name joined by a space, and other
                // actors by DisplayName. A missing account or actor reference gives an empty
                // label.
                string debitedShareholderLabel = trans.DebitAccount == null || trans.DebitAccount.CorpoActorRef == null ? string.Empty
                        : trans.DebitAccount.CorpoActorRef.Actor is PhysicalActor ? (trans.DebitAccount.CorpoActorRef.Actor as PhysicalActor).FirstName + " " +
                        (trans.DebitAccount.CorpoActorRef.Actor as PhysicalActor).LastName : trans.DebitAccount.CorpoActorRef.Actor.DisplayName;

                string creditedShareholderLabel = trans.CreditAccount == null || trans.CreditAccount.CorpoActorRef == null ? string.Empty
                        : trans.CreditAccount.CorpoActorRef.Actor is PhysicalActor ? (trans.CreditAccount.CorpoActorRef.Actor as PhysicalActor).FirstName + " " +
                        (trans.CreditAccount.CorpoActorRef.Actor as PhysicalActor).LastName : trans.CreditAccount.CorpoActorRef.Actor.DisplayName;

                // Entry keys are actor ids as text, empty when the account or actor reference is
                // missing.
                string debitedShareholderUri = trans.DebitAccount != null && trans.DebitAccount.CorpoActorRef != null ? trans.DebitAccount.CorpoActorRef.ActorId.ToString() : string.Empty;
                string creditedShareholderUri = trans.CreditAccount != null && trans.CreditAccount.CorpoActorRef != null ? trans.CreditAccount.CorpoActorRef.ActorId.ToString() : string.Empty;
                // debitedCategoryUri and debitedCategoryName are read from CreditAccount, and the
                // credited pair from DebitAccount. The cases below use them by these names.
                string debitedCategoryUri = trans.CreditAccount != null ? trans.CreditAccount.CategoryId.ToString() : string.Empty;
                string debitedCategoryName = (trans.CreditAccount != null && trans.CreditAccount.Category != null ? trans.CreditAccount.Category.FullName : "");
                string creditedCategoryUri = trans.DebitAccount != null ? trans.DebitAccount.CategoryId.ToString() : string.Empty;
                string creditedCategoryName = trans.DebitAccount != null && trans.DebitAccount.Category != null ? trans.DebitAccount.Category.FullName : "";

                var resultList = new List<KeyValuePair<string, string>>();

                switch (trans.Operation)
                {
                    #region paying operations

                    // Emission-type, cancellation, balancing and capital action operations each
                    // give one entry, with an empty key and only the operation name as text.
                    case ShareOperations.Emission:
                        resultList.Add(new KeyValuePair<string, string>(string.Empty, CoreStrings.ShareOperationsEmission));
                        break;

                    case ShareOperations.Allocation:
                        resultList.Add(new KeyValuePair<string, string>(string.Empty, CoreStrings.ShareOperationsAllocation));
                        break;

                    case ShareOperations.BalanceInitialization:
                        resultList.Add(new KeyValuePair<string, string>(string.Empty, CoreStrings.ShareOperationsBalanceInitialization));
                        break;

                    case ShareOperations.Rolling:
                        resultList.Add(new KeyValuePair<string, string>(string.Empty, CoreStrings.ShareOperationsRolling));
                        break;

                    case ShareOperations.Crystallization:
                        resultList.Add(new KeyValuePair<string, string>(string.Empty, CoreStrings.ShareOperationsCrystallization));
                        break;

                    case ShareOperations.CallForPayment:
                        resultList.Add(new KeyValuePair<string, string>(string.Empty, CoreStrings.ShareOperationsCallForPayment));
                        break;

                    case ShareOperations.Cancellation:
                        resultList.Add(new KeyValuePair<string, string>(string.Empty, CoreStrings.ShareOperationsCancellation));
                        break;

                    case ShareOperations.StockBalance:
                        resultList.Add(new KeyValuePair<string, string>(string.Empty, CoreStrings.ShareOperationsStockBalance));
                        break;

                    case ShareOperations.Consolidation:
                        resultList.Add(new KeyValuePair<string, string>(string.Empty, CoreStrings.ShareOperationsConsolidation));
                        break;

                    case ShareOperations.CertificateReplacement:
                        resultList.Add(new KeyValuePair<string, string>(string.Empty, CoreStrings.ShareOperationsCertificateReplacement));
                        break;

                    case ShareOperations.CertificateReplacementFromLoss:
                        resultList.Add(new KeyValuePair<string, string>(string.Empty, CoreStrings.ShareOperationsCertificateReplacementFromLoss));
                        break;

                    case ShareOperations.CapitalActionIncrease:
                        resultList.Add(new KeyValuePair<string, string>(string.Empty, CoreStrings.ShareOperationsCapitalActionIncrease));
                        break;

                    case ShareOperations.CapitalActionDecrease:
                        resultList.Add(new KeyValuePair<string, string>(string.Empty, CoreStrings.ShareOperationsCapitalActionDecrease));
                        break;

                    // Add resulting shareholder.
                    case ShareOperations.Transfert:
                        // Transfer-type operations give two entries. The from entry is keyed by
                        // the debited shareholder and comes first, then the to entry keyed by the
                        // credited shareholder. Example: a transfer between two physical actors
                        // yields their actor ids as keys and their full names in the texts.
                        resultList.Add(new KeyValuePair<string, string>(debitedShareholderUri,
                            CoreStrings.ShareOperationsTransfert + " " + CoreStrings.ShareReportFrom + " " + debitedShareholderLabel));
                        resultList.Add(new KeyValuePair<string, string>(creditedShareholderUri,
                            CoreStrings.ShareOperationsTransfert + " " + CoreStrings.ShareReportTo + " " + creditedShareholderLabel));
                        break;
                    // Remove shareholder.
                    case ShareOperations.Transmission:
                        resultList.Add(new KeyValuePair<string, string>(debitedShareholderUri,
                            CoreStrings.ShareOperationsTransmission + " " + CoreStrings.ShareReportFrom + " " + debitedShareholderLabel));
                        resultList.Add(new KeyValuePair<string, string>(creditedShareholderUri,
                            CoreStrings.ShareOperationsTransmission + " " + CoreStrings.ShareReportTo + " " + creditedShareholderLabel));
                        break;
                    case ShareOperations.ChangeRegisteredHolder:
                        resultList.Add(new KeyValuePair<string, string>(debitedShareholderUri,
                            CoreStrings.ShareOperationsChangeRegisteredHolder + " " + CoreStrings.ShareReportFrom + " " + debitedShareholderLabel));
                        resultList.Add(new KeyValuePair<string, string>(creditedShareholderUri,
                            CoreStrings.ShareOperationsChangeRegisteredHolder + " " + CoreStrings.ShareReportTo + " " + creditedShareholderLabel));
                        break;

                    // Add resulting category.
                    case ShareOperations.Conversion:
                        // Conversion-type operations, including split and reverse split, give two
                        // category entries. The from entry holds the DebitAccount category's id
                        // and full name, and the to entry holds the CreditAccount category's.
                        resultList.Add(new KeyValuePair<string, string>(creditedCategoryUri,
                                CoreStrings.ShareOperationsConversion + " " + CoreStrings.ShareReportFrom + " " + creditedCategoryName));
                        resultList.Add(new KeyValuePair<string, string>(debitedCategoryUri,
                            CoreStrings.ShareOperationsConversion + " " + CoreStrings.ShareReportTo + " " + debitedCategoryName));
                        break;
                    case ShareOperations.Exchange:
                        resultList.Add(new KeyValuePair<string, string>(creditedCategoryUri,
                                CoreStrings.ShareOperationsExchange + " " + CoreStrings.ShareReportFrom + " " + creditedCategoryName));
                        resultList.Add(new KeyValuePair<string, string>(debitedCategoryUri,
                            CoreStrings.ShareOperationsExchange + " " + CoreStrings.ShareReportTo + " " + debitedCategoryName));
                        break;
                    case ShareOperations.Split:
                        resultList.Add(new KeyValuePair<string, string>(creditedCategoryUri,
                                CoreStrings.ShareOperationsSplit + " " + CoreStrings.ShareReportFrom + " " + creditedCategoryName));
                        resultList.Add(new KeyValuePair<string, string>(debitedCategoryUri,
                            CoreStrings.ShareOperationsSplit + " " + CoreStrings.ShareReportTo + " " + debitedCategoryName));
                        break;
                    case ShareOperations.ReverseSplit:
                        resultList.Add(new KeyValuePair<string, string>(creditedCategoryUri,
                                CoreStrings.ShareOperationsReverseSplit + " " + CoreStrings.ShareReportFrom + " " + creditedCategoryName));
                        resultList.Add(new KeyValuePair<string, string>(debitedCategoryUri,
                            CoreStrings.ShareOperationsReverseSplit + " " + CoreStrings.ShareReportTo + " " + debitedCategoryName));
                        break;
                    case ShareOperations.Modification:
                        resultList.Add(new KeyValuePair<string, string>(creditedCategoryUri,
                                CoreStrings.ShareOperationsModification + " " + CoreStrings.ShareReportFrom + " " + creditedCategoryName));
                        resultList.Add(new KeyValuePair<string, string>(debitedCategoryUri,
                            CoreStrings.ShareOperationsModification + " " + CoreStrings.ShareReportTo + " " + debitedCategoryName));
                        break;
                    case ShareOperations.Redesignation:
                        resultList.Add(new KeyValuePair<string, string>(creditedCategoryUri,
                                CoreStrings.ShareOperationsRedesignation + " " + CoreStrings.ShareReportFrom + " " + creditedCategoryName));
                        resultList.Add(new KeyValuePair<string, string>(debitedCategoryUri,
                            CoreStrings.ShareOperationsRedesignation + " " + CoreStrings.ShareReportTo + " " + debitedCategoryName));
                        break;

                    //Redemption
                    case ShareOperations.Purchase:
                        // Purchases and both kinds of redemption give one entry, keyed by the
                        // credited shareholder, with that shareholder's label after the operation
                        // name.
                        resultList.Add(new KeyValuePair<string, string>(creditedShareholderUri,
                            CoreStrings.ShareOperationsPurchase + " " + creditedShareholderLabel));
                        break;

                    case ShareOperations.CompanyRedemption:
                        resultList.Add(new KeyValuePair<string, string>(creditedShareholderUri,
                            CoreStrings.ShareOperationsCompanyRedemption + " " + creditedShareholderLabel));
                        break;

                    case ShareOperations.ShareholderRedemption:
                        resultList.Add(new KeyValuePair<string, string>(creditedShareholderUri,
                            CoreStrings.ShareOperationsShareholderRedemption + " " + creditedShareholderLabel));
                        break;

                    #endregion

                    // Notes and any other operation not listed give an empty list.
                    default:
                        break;
                }

                return resultList;
            }
        }

        #endregion

        #region Search

        /// <summary>
        /// Search Share Transaction Ids according to pagination parameters.
        /// </summary>
        public static List<int> SearchShareTransactionIds(Context context,
        SortDescriptor sortDescriptor = null, string[] searchWords = null,
        IndexedShareTransactionFilters filters = null, ICriteria additionalCriteria = null, System.Enum idAttribute = null)
        {
            // Criteria come from BTFilter.BuildCriteria, not from this class's BuildCriteria. The
            // sort descriptor, which may be null, orders the returned ids.
            IndexedShareTransactionCollection collection = new IndexedShareTransactionCollection(context, searchWords);
            Criteria criteria = BTFilter.BuildCriteria(searchWords, filters, additionalCriteria,
                IndexedDataEntity.ShareTransaction);

            // Pagination part.
            collection.SortDescriptor = sortDescriptor;

            return collection.GetIds(idAttribute, criteria, false);
        }

        /// <summary>
        /// Count Share Transactions according to searching parameters.
        /// </summary>
        public static long CountShareTransactions(Context context,
            string[] searchWords = null, IndexedShareTransactionFilters filters = null, ICriteria additionalCritria = null)
        {
            // Builds its criteria the same way as the two search methods, so the count applies the
            // same words, filters and additional criteria.
            IndexedShareTransactionCollection collection = new IndexedShareTransactionCollection(context, searchWords);
            Criteria criteria = BTFilter.BuildCriteria(searchWords, filters, additionalCritria,
                IndexedDataEntity.ShareTransaction);

            return collection.QueryCount(criteria);
        }

        /// <summary>
        /// Search ShareTransaction according to pagination parameters.
        /// </summary>
        /// <param name="context">The current context.</param>
        /// <param name="sortDescriptor">Sort descriptor</param>
        /// <param name="searchWords">Words to search for.</param>
        /// <param name="filters">Filters</param>
        /// <param name="additionalCriteria">Custom criteria to adjust search results</param>
        /// <param name="offset">Amount of entries to skip at the beginning of the request results.</param>
        /// <param name="limit">Amount of entries to include in the request results.</param>
        /// <returns>Return a collection of indexed act which match the searching parameters.</returns>
        public static IndexedShareTransactionCollection SearchShareTransactions(Context context,
            SortDescriptor sortDescriptor = null, string[] searchWords = null,
            IndexedShareTransactionFilters filters = null, ICriteria additionalCriteria = null,
            Enum[] attributes = null, uint limit = 0, uint offset = 0)
        {
            IndexedShareTransactionCollection collection = new IndexedShareTransactionCollection(context, searchWords);
            Criteria criteria = BTFilter.BuildCriteria(searchWords, filters, additionalCriteria, IndexedDataEntity.ShareTransaction);

            // Pagination part.
            collection.SortDescriptor = sortDescriptor;

            Status status = Status.Success;

            // With attributes given, only those attributes are queried; otherwise full rows are
            // loaded. Either path applies the same offset and limit.
            if (attributes != null)
            {
                status = collection.Query(attributes, criteria, offset, limit);
            }
            else
            {
                status = collection.Load(criteria, offset, limit);
            }

            // A failed query yields null rather than a partly filled collection, so callers must
            // check for null.
            if (status != Status.Success)
            {
                collection = null;
            }

            return collection;
        }

        /// <summary>
        /// Update all myFilter. The collection of filters will contains only existing values according to the searching criteria.
        /// </summary>
        /// <param name="context"></param>
        /// <param name="filters">Original filters</param>
        /// <param name="searchWords"></param>
        /// <param name="additionalCriteria">Criteria to customize filters.</param>
        /// <param name="syncWithSearchWordsOnly">Indicates thats only the search words are taken into account to make the synchronization.</param>
        public static void SyncFilters(Context context, FilterCollection filters, string[] searchWords = null,
            ICriteria additionalCriteria = null, bool syncWithSearchWordsOnly = true)
        {
            // Filters are synced only when the permission manager allows reading indexed share
            // transactions. Otherwise they are left unchanged.
            if (JU.Singleton<PermissionManager>.Instance.CouldHaveAccess(typeof(IndexedShareTransaction), BTFeaturePermission.Actions.Read, context))
            {
                // Creating the query that should contains only indexed attributes of the entity
                DataAccessBase dao = new DAIndexedShareTransaction(context.Storage);

                // With syncWithSearchWordsOnly true, the default, the filters are left out of the
                // criteria. The filter values offered then follow the search words and additional
                // criteria alone, not the filters already chosen.
                Criteria criteria = BTFilter.BuildCriteria(searchWords, syncWithSearchWordsOnly ? null : filters, additionalCriteria,
                    IndexedDataEntity.ShareTransaction);

                BTFilter.SyncFilters(typeof(IndexedShareTransaction), dao, criteria, filters, context);
            }
        }

        /// <summary>
        /// Helper function to create the resulted criteria according to filtering parameters.
        /// </summary>
        public static Criteria BuildCriteria(string[] searchWords, FilterCollection filters, ICriteria additionalCritria)
        {
            // Blank or whitespace words are skipped. Each remaining word adds one group, joined to
            // the others with And. Inside a group the index search string match is added with And,
            // and the transferor and assignee name matches with Or.
            Criteria criteria = new Criteria();

            // Search words criteria.
            if (searchWords != null)
            {
                foreach (string str in searchWords.Where(x => !string.IsNullOrWhiteSpace(x)))
                {
                    Criteria locCriteria = new Criteria();

                    // checks if the searched string matches the index.
                    locCriteria.Add(new Criterion(IndexedDataEntity.ShareTransaction,
                                                            StandardIndexedAttributes.SearchString, str,
                                                            Criterion.Operators.Similar), Criteria.LogicalOperartors.And);

                    locCriteria.Add(new Criterion(null, IndexedShareTransactionAttributes.TransferorName, str, Criterion.Operators.Like),
                        Criteria.LogicalOperartors.Or);
                    locCriteria.Add(new Criterion(null, IndexedShareTransactionAttributes.AssigneeName, str, Criterion.Operators.Like),
                        Criteria.LogicalOperartors.Or);

                    criteria.Add(locCriteria, Criteria.LogicalOperartors.And);
                }
            }
            // Filters criteria.
            if (filters != null)
            {
                // Criteria "AND" for filters.
                criteria.Add(filters.ToCriteria(), Criteria.LogicalOperartors.And);
            }

            // Additional criteria.
            if (additionalCritria != null)
            {
                criteria.Add(additionalCritria, Criteria.LogicalOperartors.And);
            }

            // An empty result comes back as null, for example with no non-blank words, no filters
            // and no additional criteria, so callers must accept a null criteria.
            return !criteria.IsEmpty ? criteria : null;
        }

        #endregion

        public static void FixIndexedShareTransactions(Context context, OBVATO.Core.Types.IJCProgress progress)
        {
            // Batch size for rebuilding the index. The progress bar, if given, counts one step per
            // transaction toward the total read below.
            uint bGroup = 999;

            if (progress != null)
            {
                progress.Reset(CoreStrings.StepAppOptimization);
                progress.IncrementValue(null, "Mise à jour des transactions d'action indexés..");
            }

            // Get count.
            ShareTransactionCollection shareTransactionCollection = new ShareTransactionCollection(context);
            var entryCount = shareTransactionCollection.QueryCount(null);
            if (progress != null)
            {
                progress.Value = 0;
                progress.Maximum = entryCount;
            }


            // Example: 2,000 rows give 2000 / 999 = 2, plus 1, so 3 batches at offsets 0, 999 and
            // 1,998. When the count is an exact multiple of 999, the last batch loads no rows.
            for (int bGroupId = 0, bGroupCount = (int)(entryCount / bGroup) + 1; bGroupId < bGroupCount; bGroupId++)
            {
                // Sorting by Id gives each run of offsets a fixed order, so consecutive batches
                // neither skip nor repeat rows while the table is unchanged.
                ShareTransactionCollection collection = new ShareTransactionCollection(context)
                {
                    SortDescriptor = { 
                        { CorporateEntities.ShareTransaction, StandardAttributes.Id, SortOrder.Ascending, SortNullOptions.Default }
                    }
                };
                collection.Load((uint)bGroupId * bGroup, bGroup);

                // Accounts, their shareholders and the issued certificates are loaded for the
                // whole batch and attached before the loop. SyncFrom then finds them already set
                // on each transaction.
                ShareAccountCollection shareAccountCollection = collection.LoadShareAccounts();
                CorpoActorCollection shareholderCollection = shareAccountCollection.LoadShareholders();

                shareAccountCollection.AssignShareholders(shareholderCollection);
                collection.AssignShareAccounts(shareAccountCollection);

                ShareCertificateCollection certificateCollection = collection.LoadCertificatesIssued();
                collection.AssignCertificatesIssued(certificateCollection);

                foreach (var act in collection)
                {
                    // The indexed record that the creator returns for this Id is reused. When it
                    // returns null, a new one is built, and either way it is synced from the
                    // loaded transaction.
                    IndexedShareTransaction indexedAct = JU.Singleton<IndexedShareTransactionCreator>.Instance.Create(act.Id, context) ?? new IndexedShareTransaction(context);
                    indexedAct.SyncFrom(act);

                    if (progress != null)
                    {
                        progress.Value++;
                    }
                }
            }
        }
    }
}
