/*
 * Decides whether a sub-ledger transaction may be reversed, supplies comparers that order
 * transactions for applying amounts, and looks up related transactions, payment modes and system
 * accounts. CanReverseTransaction checks permissions first; for trust withdrawals it then checks
 * every linked trust transaction, and otherwise it runs the per-transaction rule in
 * DoCanReverseTransaction. The three comparers share a pattern: a numeric priority sorts higher
 * values first, and date and Id break ties. The lookup methods build Criteria filters and load a
 * SubLedgerTransactionCollection, and GetChildTransactions builds on the linked-transaction
 * lookups. The remaining helpers build check information, compute a balance as of a date, and fill
 * in the tax breakdown of a credit note by changing the transaction passed in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DataObjects.ExchangeServices;
using OBVATO.Core.Filter;
using OBVATO.Classes;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.BusinessTools.Ledger
{
    public static partial class BTSubLedgerTransaction
    {
        /// <summary>
        /// Returns false with a permission message when the user lacks the general CreateUpdate
        /// right on sub-ledger transactions, or lacks the Update right for the transaction's own
        /// type. Types without a case in the switch need only the general right. The remaining
        /// reversal rules are left to DoCanReverseTransaction.
        /// </summary>
        public static bool CanReverseTransaction(SubLedgerTransaction transaction, out string why)
        {
            // The out parameter must be assigned on every path, so it starts empty and each
            // failing branch overwrites it.
            why = string.Empty;

            if (!Singleton<PermissionManager>.Instance.HasAccess((int)SecurityFunctions.SubLedgerTransaction, (int)SecurityFunctionOperations.CreateUpdate, transaction.Context))
            {
                why = CoreStrings.NoPermissionToDoAction;
                return false;
            }

            // Starts as true so that types not listed in the switch, such as Payment, pass this
            // step without a type-specific check.
            var permissionAllowed = true;
            switch (transaction.TransType)
            {
                case SubLedgerTransactionType.Invoice:
                    permissionAllowed = Singleton<PermissionManager>.Instance.HasAccess((int)SecurityFunctions.Invoice, (int)SecurityFunctionOperations.Update, transaction.Context);
                    break;
                case SubLedgerTransactionType.Credit:
                    permissionAllowed = Singleton<PermissionManager>.Instance.HasAccess((int)SecurityFunctions.Credit, (int)SecurityFunctionOperations.Update, transaction.Context);
                    break;
                case SubLedgerTransactionType.Radiation:
                    permissionAllowed = Singleton<PermissionManager>.Instance.HasAccess((int)SecurityFunctions.Radiation, (int)SecurityFunctionOperations.Update, transaction.Context);
                    break;
                case SubLedgerTransactionType.Refund:
                    permissionAllowed = Singleton<PermissionManager>.Instance.HasAccess((int)SecurityFunctions.Refund, (int)SecurityFunctionOperations.Update, transaction.Context);
                    break;
                case SubLedgerTransactionType.TrustAdvance:
                    permissionAllowed = Singleton<PermissionManager>.Instance.HasAccess((int)SecurityFunctions.TrustAdvance, (int)SecurityFunctionOperations.Update, transaction.Context);
                    break;
                case SubLedgerTransactionType.TrustWithdraw:
                    permissionAllowed = Singleton<PermissionManager>.Instance.HasAccess((int)SecurityFunctions.TrustWithdraw, (int)SecurityFunctionOperations.Update, transaction.Context);
                    break;
                case SubLedgerTransactionType.SupplierPayment:
                    permissionAllowed = Singleton<PermissionManager>.Instance.HasAccess((int)SecurityFunctions.SupplierPayment, (int)SecurityFunctionOperations.Update, transaction.Context);
                    break;
            }

            if (!permissionAllowed)
            {
                why = CoreStrings.NoPermissionToDoAction;
                return false;
            }


            // Trust withdrawals are checked as a group: the root transaction and every trust
            // transaction that shares its MainTransactionId must each pass the per-transaction
            // rule.
            if (transaction is TrustTransaction && transaction.TransType == SubLedgerTransactionType.TrustWithdraw)
            {
                var linkedTrustTransactions = GetLinkedTrustTransactions(transaction as TrustTransaction);
                string reason = string.Empty;
                // All stops at the first item that fails, so reason keeps that item's message.
                // When every item passes, reason holds whatever the last call wrote. An empty set
                // gives true with an empty reason.
                var canCancel = linkedTrustTransactions.All(x =>
                {
                    return DoCanReverseTransaction(x, out reason);
                });

                why = reason;
                return canCancel;

            }
            return DoCanReverseTransaction(transaction, out why);
        }

        /// <summary>
        /// Only types accepted by TypesCanBeReversedOrVoided reach TransactionUpdateAllowed; any
        /// other type fails at once with the cannot-cancel message.
        /// </summary>
        private static bool DoCanReverseTransaction(SubLedgerTransaction transaction, out string why)
        {
            why = string.Empty;
            if (TypesCanBeReversedOrVoided(transaction))
            {
                // Only credit and radiation transactions can set this flag, and only when the user
                // also holds the CreateUpdate right on CreditRadiationUnappliedAmount. For every
                // other type it is false.
                var calledByReverseOrVoid = (transaction.TransType == SubLedgerTransactionType.Credit ||
                                       transaction.TransType == SubLedgerTransactionType.Radiation) && Singleton<PermissionManager>.Instance.HasAccess((int)SecurityFunctions.CreditRadiationUnappliedAmount, (int)SecurityFunctionOperations.CreateUpdate, transaction.Context);

                return TransactionUpdateAllowed(transaction, out why, false, calledByReverseOrVoid, true);
            }

            why = CoreStrings.ErrTypeTransactionCannotCanceled;
            return false;
        }

        /// <summary>
        /// Comparer for sorting. Higher priority sorts first because the comparison of priorities
        /// is negated. For example, a SupplierCredit (100) against an Interest (90) gives
        /// -(100.CompareTo(90)) = -1, so the SupplierCredit comes first. When refTransDate is
        /// given, transactions dated after it drop to priority 0.
        /// </summary>
        public static int CompareTransactionPriority(SubLedgerTransaction x, SubLedgerTransaction y, DateTime? refTransDate, bool ApplyToNearest = false)
        {
            int xPriority = GetTransactionPriority(x, refTransDate);
            int yPriority = GetTransactionPriority(y, refTransDate);

            if (xPriority != yPriority)
                return -xPriority.CompareTo(yPriority);

            // When the balances have the same sign (zero counts with the positives), the
            // transactions are ordered by date. When the signs are mixed, they are ordered by
            // balance ascending, so a balance of -50 sorts before one of 20.
            if ((x.Balance < decimal.Zero && y.Balance < decimal.Zero) || (x.Balance >= decimal.Zero && y.Balance >= decimal.Zero))
            {
                //special case, where the selected transaction is in the future
                if (ApplyToNearest == true && refTransDate.HasValue == true)
                {
                    // Transactions on or before refTransDate come before later ones. The earlier
                    // group is ordered newest first and the later group oldest first. With a
                    // reference date of 10 Mar, 8 Mar sorts before 5 Mar, and 12 Mar sorts before
                    // 15 Mar. A null TransDate never compares as after the reference date, and
                    // this branch has no Id tie-break.
                    int di = 0;
                    if (x.TransDate > refTransDate)
                    {
                        if (y.TransDate > refTransDate)
                        {
                            di = x.TransDate.GetValueOrDefault().CompareTo(y.TransDate.GetValueOrDefault());
                        }
                        else
                            di = 1;
                    }
                    else
                    {
                        if (y.TransDate > refTransDate)
                            di = -1;
                        else
                            di = -x.TransDate.GetValueOrDefault().CompareTo(y.TransDate.GetValueOrDefault());
                    }
                    return di;
                }
                else
                {
                    // Oldest first. A null date becomes DateTime.MinValue, so undated rows lead.
                    // Comparing Id on equal dates gives a fixed order between them.
                    int trDate = x.TransDate.GetValueOrDefault().CompareTo(y.TransDate.GetValueOrDefault());
                    if (trDate == 0) //2 lines with the same date
                    {
                        trDate = x.Id.CompareTo(y.Id);
                    }
                    return trDate;
                }


            }


            return x.Balance.CompareTo(y.Balance);
        }

        /// <summary>
        /// Same ordering as CompareTransactionPriority without a reference date or balances:
        /// priority descending, then date ascending, then Id.
        /// </summary>
        public static int CompareTransactionDateWithPriority(SubLedgerTransaction x, SubLedgerTransaction y)
        {
            int xPriority = GetTransactionPriority(x);
            int yPriority = GetTransactionPriority(y);

            if (xPriority != yPriority)
                return -xPriority.CompareTo(yPriority);

            {
                int trDate = x.TransDate.GetValueOrDefault().CompareTo(y.TransDate.GetValueOrDefault());
                if (trDate == 0) //2 lines with the same date
                {
                    trDate = x.Id.CompareTo(y.Id);
                }
                return trDate;
            }

        }
        /// <summary>
        /// When a reference date is given and the transaction is dated later, it gets priority 0
        /// whatever its type, so a future SupplierCredit loses its precedence. A null TransDate
        /// makes the date test false, so the transaction keeps its type priority.
        /// </summary>
        private static int GetTransactionPriority(SubLedgerTransaction x, DateTime? refTransDate = null)
        {
            if (refTransDate.HasValue && refTransDate.Value < x.TransDate)
                return 0;
            else if (x.TransType == SubLedgerTransactionType.SupplierCredit)
                return 100;
            else if (x.TransType == SubLedgerTransactionType.Interest)
                return 90;
            else
                return 0;
        }

        /// <summary>
        /// Orders Refund (100) before Radiation (90) before all other types (0), then by oldest
        /// date, then by Id.
        /// </summary>
        public static int CompareAutoApplyPriority(SubLedgerTransaction x, SubLedgerTransaction y)
        {
            int xPriority = GetAutoApplyPriority(x);
            int yPriority = GetAutoApplyPriority(y);

            if (xPriority != yPriority)
                return -xPriority.CompareTo(yPriority);

            {
                int trDate = x.TransDate.GetValueOrDefault().CompareTo(y.TransDate.GetValueOrDefault());
                if (trDate == 0) //2 lines with the same date
                {
                    trDate = x.Id.CompareTo(y.Id);
                }
                return trDate;
            }
        }

        private static int GetAutoApplyPriority(SubLedgerTransaction x)
        {
            if (x.TransType == SubLedgerTransactionType.Refund)
                return 100;
            else if (x.TransType == SubLedgerTransactionType.Radiation)
                return 90;
            else
                return 0;
        }
        /// <summary>
        /// Builds the list of modes to offer from the requested ones. Later, Cash and Check are
        /// always kept. Transfer and card modes are kept only when the matching payment gateway
        /// system account resolves to an id greater than 0 for this context and infoBureauId. Input
        /// order is kept, duplicates are kept, and modes with no case are dropped.
        /// </summary>
        public static List<SubLedgerTransactionMode> GetARTransactionMode(Context context, int? infoBureauId, IEnumerable<SubLedgerTransactionMode> availables = null)
        {

            // A null argument means the full default list. An empty sequence yields an empty
            // result.
            if (availables == null)
                availables = new SubLedgerTransactionMode[]
                {
                    SubLedgerTransactionMode.Later,
                    SubLedgerTransactionMode.Cash,
                    SubLedgerTransactionMode.Check,
                    SubLedgerTransactionMode.Transfert,
                    SubLedgerTransactionMode.Interact,
                    SubLedgerTransactionMode.MasterCard,
                    SubLedgerTransactionMode.Visa,
                    SubLedgerTransactionMode.CreditOther
                };
            List<SubLedgerTransactionMode> availableTransactionMode = new List<SubLedgerTransactionMode>();
            foreach (var item in availables)
            {
                switch (item)
                {
                    case SubLedgerTransactionMode.Later:
                        availableTransactionMode.Add(item);
                        break;
                    case SubLedgerTransactionMode.Cash:
                        availableTransactionMode.Add(item);
                        break;
                    case SubLedgerTransactionMode.Check:
                        availableTransactionMode.Add(item);
                        break;
                    case SubLedgerTransactionMode.Transfert:
                        if (BTGL.GetSystemAccountId(context, (int)SystemAccounts.PaymentGateWayTransfer, infoBureauId) > 0)
                            availableTransactionMode.Add(item);
                        break;
                    case SubLedgerTransactionMode.Interact:
                        if (BTGL.GetSystemAccountId(context, (int)SystemAccounts.PaymentGateWayDebitCard, infoBureauId) > 0)
                            availableTransactionMode.Add(item);
                        break;
                    case SubLedgerTransactionMode.MasterCard:
                        if (BTGL.GetSystemAccountId(context, (int)SystemAccounts.PaymentGateWayMsterCard, infoBureauId) > 0)
                            availableTransactionMode.Add(item);
                        break;
                    case SubLedgerTransactionMode.Visa:
                        if (BTGL.GetSystemAccountId(context, (int)SystemAccounts.PaymentGateWayVisaCard, infoBureauId) > 0)
                            availableTransactionMode.Add(item);
                        break;
                    case SubLedgerTransactionMode.CreditOther:
                        if (BTGL.GetSystemAccountId(context, (int)SystemAccounts.PaymentGateWayCreditOtherCard, infoBureauId) > 0)
                            availableTransactionMode.Add(item);
                        break;
                    default:
                        break;
                }

            }
            return availableTransactionMode;
        }

        public static ClientTransaction GetLastInvoiceFromMatterId(int matterId, Context context)
        {
            // The as cast returns null when the latest invoice row is not a ClientTransaction, so
            // callers get null both then and when no invoice exists.
            var transaction = GetLastTransTypeFromMatterId(matterId, SubLedgerTransactionType.Invoice, context);
            if (transaction != null)
                return transaction as ClientTransaction;
            return null;
        }

        /// <summary>
        /// Finds the newest non-canceled transaction of the given type on the matter. No secondary
        /// sort is set, so when two rows share the latest TransDate the shown code does not fix
        /// which one comes back.
        /// </summary>
        public static SubLedgerTransaction GetLastTransTypeFromMatterId(int matterId, SubLedgerTransactionType transType, Context context)
        {
            var transactionCollection = new SubLedgerTransactionCollection(context);
            Criteria filter = new Criteria();
            filter.Add(new Criterion(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.TransType, transType,
                Criterion.Operators.Equal), Criteria.LogicalOperartors.And);

            filter.Add(new Criterion(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.MatterId, matterId,
               Criterion.Operators.Equal), Criteria.LogicalOperartors.And);


            filter.Add(GetNotCanceledTransactionCriteria(), Criteria.LogicalOperartors.And);

            transactionCollection.SortDescriptor.Add(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.TransDate, SortOrder.Descending);

            transactionCollection.Load(filter, 0, 1);
            // FirstOrDefault yields null when no row matches the filter.
            return transactionCollection.FirstOrDefault();
        }

        /// <summary>
        /// A transaction counts as not canceled when IsCanceled is false or null, so rows whose
        /// flag was never set are included.
        /// </summary>
        public static Criteria GetNotCanceledTransactionCriteria()
        {
            Criteria newFilter = new Criteria();

            newFilter.Add(new Criterion(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.IsCanceled, false,
            Criterion.Operators.Equal), Criteria.LogicalOperartors.And);

            newFilter.Add(new Criterion(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.IsCanceled, null,
                Criterion.Operators.IsNull), Criteria.LogicalOperartors.Or);

            return newFilter;
        }

        public static IEnumerable<TrustTransaction> GetLinkedTrustTransactions(TrustTransaction transaction)
        {
            // The group root is MainTransactionId when it is positive, otherwise the transaction's
            // own Id. The same group is therefore found whether the call starts from the root or
            // from a member.
            int mainTransId = transaction.MainTransactionId > 0 ? transaction.MainTransactionId : transaction.Id;

            var collection = new SubLedgerTransactionCollection(transaction.Context);
            Criteria newFilter = new Criteria();

            newFilter.Add(new Criterion(LedgerEntity.SubLedgerTransaction, StandardAttributes.Id, mainTransId,
                Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
            newFilter.Add(new Criterion(LedgerEntity.TrustTransaction, TrustTransactionAttributes.MainTransactionId, mainTransId, Criterion.Operators.Equal), Criteria.LogicalOperartors.Or);
            collection.Load(newFilter);
            // The filter matches the root by Id or any row pointing at it, and OfType drops any
            // loaded row that is not a TrustTransaction.
            return collection.OfType<TrustTransaction>();

        }
        public static IEnumerable<SubLedgerTransaction> GetLinkedTransactions(SubLedgerTransaction transaction)
        {
            // Same root-finding rule as the trust version, but it follows SrcTransId and returns
            // every loaded row without filtering by type.
            var rootTransId = transaction.SrcTransId > 0 ? transaction.SrcTransId : transaction.Id;

            var collection = new SubLedgerTransactionCollection(transaction.Context);
            Criteria newFilter = new Criteria();

            newFilter.Add(new Criterion(LedgerEntity.SubLedgerTransaction, StandardAttributes.Id, rootTransId,
                Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
            newFilter.Add(new Criterion(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.SrcTransId, rootTransId, Criterion.Operators.Equal), Criteria.LogicalOperartors.Or);
            collection.Load(newFilter);
            return collection;

        }



        /// <summary>
        /// Falls back to the pay amount when the transaction amount is zero. For example,
        /// TotalTransAmount 0 and TotalPayAmount 250 return 250.
        /// </summary>
        public static decimal GetTransactionAmountValue(SubLedgerTransaction transaction)
        {
            if (transaction.TotalTransAmount != 0m)
                return transaction.TotalTransAmount;
            else
                return transaction.TotalPayAmount;
        }

        /// <summary>
        /// Gathers the system accounts each transaction type posts to and passes them to
        /// BTGL.ValidSystemAccounts. Types without a case pass an empty list, so the result then
        /// depends entirely on that method.
        /// </summary>
        public static bool ValidSystemAccounts(Context context, SubLedgerTransactionType type)
        {
            List<int> systemAccounts = new List<int>();

            switch (type)
            {
                case SubLedgerTransactionType.Invoice:
                case SubLedgerTransactionType.ProvisionalInvoice:
                    systemAccounts.Add((int)SystemAccounts.Ar);
                    systemAccounts.Add((int)SystemAccounts.InvoiceFee);
                    systemAccounts.Add((int)SystemAccounts.Disbursement);
                    systemAccounts.Add((int)SystemAccounts.InvoiceInterests);
                    systemAccounts.Add((int)SystemAccounts.InvoiceTax);
                    break;
                case SubLedgerTransactionType.InvoiceAccounting:
                    systemAccounts.Add((int)SystemAccounts.Ar);
                    break;
                case SubLedgerTransactionType.Credit:
                    systemAccounts.Add((int)SystemAccounts.Ar);
                    break;
                case SubLedgerTransactionType.Interest:
                    systemAccounts.Add((int)SystemAccounts.Ar);
                    systemAccounts.Add((int)SystemAccounts.InterestIncome);
                    break;
                case SubLedgerTransactionType.NSF:
                    systemAccounts.Add((int)SystemAccounts.Ar);
                    systemAccounts.Add((int)SystemAccounts.InterestIncome);
                    break;
                case SubLedgerTransactionType.Radiation:
                    systemAccounts.Add((int)SystemAccounts.Ar);
                    systemAccounts.Add((int)SystemAccounts.Provision);
                    systemAccounts.Add((int)SystemAccounts.ExpenseLossRadiate);
                    break;
                case SubLedgerTransactionType.Payment:
                    systemAccounts.Add((int)SystemAccounts.Ar);
                    systemAccounts.Add((int)SystemAccounts.Cash);
                    break;
                case SubLedgerTransactionType.ExternalPayment:
                    systemAccounts.Add((int)SystemAccounts.Cash);
                    break;
                case SubLedgerTransactionType.Adjustment:
                    systemAccounts.Add((int)SystemAccounts.Ar);
                    systemAccounts.Add((int)SystemAccounts.Cash);
                    break;
                case SubLedgerTransactionType.MultiPayment:
                    systemAccounts.Add((int)SystemAccounts.Ar);
                    systemAccounts.Add((int)SystemAccounts.Cash);
                    break;
                case SubLedgerTransactionType.Refund:
                    systemAccounts.Add((int)SystemAccounts.Ar);
                    break;
                case SubLedgerTransactionType.Provision:
                    systemAccounts.Add((int)SystemAccounts.Ar);
                    systemAccounts.Add((int)SystemAccounts.ExpenseProvision);
                    systemAccounts.Add((int)SystemAccounts.Provision);
                    break;
                case SubLedgerTransactionType.SupplierPurchase:
                case SubLedgerTransactionType.SupplierPayment:
                    systemAccounts.Add((int)SystemAccounts.Ap);
                    break;
                case SubLedgerTransactionType.SupplierCredit:
                case SubLedgerTransactionType.SupplierRefund:
                    systemAccounts.Add((int)SystemAccounts.Cash);
                    systemAccounts.Add((int)SystemAccounts.Ap);
                    break;
                default:
                    break;
            }

            return BTGL.ValidSystemAccounts(context, systemAccounts);
        }


        /// <summary>
        /// Only refunds, supplier payments, expense account payments, supplier purchases and trust
        /// withdrawals get check information; every other type returns null. The amount is made
        /// positive, and the date falls back to today when TransDate is null.
        /// </summary>
        public static OBVATO.Core.MetaData.CheckInfo InitializeCheckInfos(SubLedgerTransaction transaction)
        {
            OBVATO.Core.MetaData.CheckInfo checkInfoObj = null;
            if (transaction.TransType == SubLedgerTransactionType.Refund || transaction.TransType == SubLedgerTransactionType.SupplierPayment || transaction.TransType == SubLedgerTransactionType.ExpenseAccountPayment
                || transaction.TransType == SubLedgerTransactionType.SupplierPurchase || transaction.TransType == SubLedgerTransactionType.TrustWithdraw)
            {
                checkInfoObj = new OBVATO.Core.MetaData.CheckInfo();
                checkInfoObj.Amount = Math.Abs(transaction.TotalPayAmount);
                checkInfoObj.BankId = transaction.MainAccountId;
                checkInfoObj.Comments = "";
                checkInfoObj.Date = transaction.TransDate.GetValueOrDefault(DateTime.Today);
                // For non-trust types the payee comes from ActorId. A trust withdrawal copies the
                // payee of its existing Check. In any other case EmittedToId keeps its default.
                if (transaction.TransType != SubLedgerTransactionType.TrustWithdraw)
                {
                    if (transaction.ActorId.HasValue)
                        checkInfoObj.EmittedToId = transaction.ActorId.Value;

                }
                else if (transaction.Check != null)
                {
                    checkInfoObj.EmittedToId = transaction.Check.EmittedToId;
                }


                checkInfoObj.Number = "";
                checkInfoObj.Printed = false;
                // A trust withdrawal's check covers its whole group: the absolute pay amounts of
                // the rows whose MainTransactionId equals this Id are added. For example, a main
                // row of 300 with rows of -200 and 100 gives 600.
                if (transaction.TransType == SubLedgerTransactionType.TrustWithdraw)
                {
                    var linkedTrustTrans = new SubLedgerTransactionCollection(transaction.Context);
                    linkedTrustTrans.Load(criteria: new Criterion(LedgerEntity.TrustTransaction, TrustTransactionAttributes.MainTransactionId, transaction.Id, Criterion.Operators.Equal));
                    foreach (var item in linkedTrustTrans.OfType<TrustTransaction>())
                    {
                        checkInfoObj.Amount += Math.Abs(item.TotalPayAmount);
                    }
                }
            }
            return checkInfoObj;
        }

        /// <summary>
        /// Return the net outstanding balance at the end of the given date
        /// </summary>
        /// <param name="transaction"></param>
        /// <param name="atDate"></param>
        /// <returns></returns>
        public static decimal GetBalanceToDate(SubLedgerTransaction transaction, DateTime atDate)
        {
            // Radiation and provision transactions return 0. Any other transaction starts from the
            // transaction amount minus the pay amount. It then adds its own applied details dated
            // on or before atDate and subtracts the details applied to it in that range. Null
            // source dates count as MinValue and are always included. For example, 1000 with 400
            // applied on 1 Mar and 100 applied on 20 Mar gives 600 at 10 Mar.
            decimal amount = 0;
            //radiation/provion should not take all the transaction amount since it takes into account the whole previous transaction instead seen in 4166 or 49830

            if (transaction.TransType != SubLedgerTransactionType.Radiation && transaction.TransType != SubLedgerTransactionType.Provision)
            {
                amount = transaction.TotalTransAmount - transaction.TotalPayAmount;
                //Add application up to the date
                amount += transaction.AppliedDetails.Where(x => x.SourceTransDate.GetValueOrDefault() <= atDate).Sum(x => x.Amount);

                var appliedDetails = new AppliedDetailCollection(transaction.Context);
                appliedDetails.Load(criteria: new Criterion(LedgerEntity.AppliedDetail, AppliedDetailAttributes.AppliedToId, transaction.Id, Criterion.Operators.Equal));
                amount -= appliedDetails.Where(x => x.SourceTransDate.GetValueOrDefault() <= atDate).Sum(x => x.Amount);
            }

            return amount;
        }

        public static SubLedgerTransactionCollection GetChildTransactions(SubLedgerTransaction transaction)
        {
            // The root and its members are found first so that children of any member are caught,
            // not just children of the transaction passed in.
            IEnumerable<SubLedgerTransaction> linkedTransactions = null;
            if (transaction is TrustTransaction)
            {
                linkedTransactions = BTSubLedgerTransaction.GetLinkedTrustTransactions(transaction as TrustTransaction);
            }
            else
            {
                linkedTransactions = BTSubLedgerTransaction.GetLinkedTransactions(transaction);
            }

            var childrenResults = new SubLedgerTransactionCollection(transaction.Context);
            Criteria childrenFilter = new Criteria();
            // Loads every transaction whose SrcTransId is any id in the group. Regular group
            // members point at the root by SrcTransId, so they can appear in the result alongside
            // their children.
            childrenFilter.Add(new Criterion(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.SrcTransId, linkedTransactions.Select(x => x.Id).ToArray(), Criterion.Operators.In),
                Criteria.LogicalOperartors.And);
            childrenResults.Load(criteria: childrenFilter);
            return childrenResults;
        }
        /// <summary>
        /// Rebuilds the tax lines and amount totals of a credit note on clCredit. It forces PST,
        /// GST and any taxable amount to be zero or negative first, so callers may pass either
        /// sign.
        /// </summary>
        public static void BuildCreditNoteTaxDetailList(ClientTransaction clCredit, decimal PST, decimal GST, TaxGroup AvailableTaxGroup, decimal? taxableAmount = null)
        {
            if (PST.AmountIsPositive())
                PST = PST * -1;
            if (GST.AmountIsPositive())
                GST = GST * -1;
            if (taxableAmount.HasValue && taxableAmount.Value.AmountIsPositive())
                taxableAmount = taxableAmount * -1;

            // A tax list is created only when some tax is nonzero. An existing list is still
            // cleared and rebuilt below, even when both taxes are zero.
            if (clCredit.Taxes == null)
            {
                if (PST.AmountIsNotZero() || GST.AmountIsNotZero())
                {
                    clCredit.Taxes = new OBVATO.Core.MetaData.TaxDetailsList();
                    clCredit.Taxes.Taxes =
                            new OBVATO.Utilities.ObservableItemCollection<OBVATO.Core.MetaData.TaxDetails>();
                }
            }

            if (clCredit.Taxes != null)
            {
                //Rebuild the clCredit.Taxes (even gst/pst already exist)
                clCredit.Taxes.Taxes.Clear();
                var TG = AvailableTaxGroup;
                // Each tax in the group adds one line: GST or HST items take the GST amount, and
                // the others take the PST amount. Two PST-type taxes in a group would each get the
                // full PST. The base is taxableAmount when given, otherwise total minus taxes; for
                // example, -115 with GST -5 and PST -10 gives a base of -100.
                if (TG != null && TG.Type.SystemId != TaxGroupTypeId.NoTax)
                {
                    foreach (TaxGroupItem item in TG.Taxes)
                    {
                        if (PST.AmountIsNotZero() && !BTTax.IsGSTOrHST(item.Tax.SystemId))
                        {
                            OBVATO.Core.MetaData.TaxDetails clTax = new OBVATO.Core.MetaData.TaxDetails();
                            if (taxableAmount.HasValue)
                                clTax.Amount = taxableAmount.Value;
                            else
                                clTax.Amount = clCredit.TotalTransAmount - (PST + GST);
                            clTax.SetTax(item.Tax);
                            clTax.ComputedTax = PST;
                            clCredit.Taxes.Taxes.Add(clTax);

                        }
                        else if (GST.AmountIsNotZero() && BTTax.IsGSTOrHST(item.Tax.SystemId))
                        {
                            OBVATO.Core.MetaData.TaxDetails clTax = new OBVATO.Core.MetaData.TaxDetails();
                            if (taxableAmount.HasValue)
                                clTax.Amount = taxableAmount.Value;
                            else
                                clTax.Amount = clCredit.TotalTransAmount - (PST + GST);
                            clTax.SetTax(item.Tax);
                            clTax.ComputedTax = GST;
                            clCredit.Taxes.Taxes.Add(clTax);
                        }
                    }
                }
                // Continuing the example, the total tax is -15 and the amount before tax is -115 -
                // (-15) = -100.
                clCredit.MntTotalTax = PST + GST;
                clCredit.MntBeforeTax = clCredit.TotalTransAmount - clCredit.MntTotalTax;
            }
            else
            {
                // With no tax list at all, the whole total is treated as the amount before tax.
                clCredit.MntTotalTax = 0;
                clCredit.MntBeforeTax = clCredit.TotalTransAmount - clCredit.MntTotalTax;
            }


            // The fee is the negated sum of the applied details' fee amounts, and the outlay is
            // what remains before tax. With fees summing to 60, MntFee is -60 and MntOutlay is
            // -100 - (-60) = -40.
            clCredit.MntFee = -clCredit.AppliedDetails.Sum(x => x.FeeAmount);
            clCredit.MntOutlay = clCredit.MntBeforeTax - clCredit.MntFee;
        }
    }
}
