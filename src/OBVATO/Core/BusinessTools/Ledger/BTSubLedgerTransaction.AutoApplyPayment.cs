/*
 * Spreads the unapplied remainder of a sub-ledger transaction across the transactions it can
 * settle, and clears applied details for a set of matters. Each of the three AutoApplyPayment
 * overloads works the same way: it works out the amount still free, sorts the targets with
 * CompareTransactionPriority against the payment date, moves trust-linked invoices to the front
 * for trust transfers, and then runs a negative-balance pass before a positive-balance pass. The
 * first two overloads overwrite Amount on AppliedDetail rows that already exist, while the third
 * creates new rows and appends them to payment.AppliedDetails. ClearMattersAppliedDetails selects
 * non-canceled transactions, hands them to ClearTransactionsAppliedDetails and then calls
 * FixBalance for each given matter.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel.Configuration;


namespace OBVATO.Core.BusinessTools.Ledger
{
    public static partial class BTSubLedgerTransaction
    {
        /// <summary>
        /// Reallocates the payment's own AppliedDetails in place, setting each row's Amount from
        /// its target's balance and the amount still free.
        /// </summary>
        public static void AutoApplyPayment(SubLedgerTransaction payment)
        {
            // isCredit flips the sign convention through Normalize, so refunds are allocated with
            // the same comparisons as payments.
            bool isCredit = payment.TransType == SubLedgerTransactionType.Refund || payment.TransType == SubLedgerTransactionType.SupplierRefund;
            // Math.Abs keeps the free amount non-negative whatever the transaction's sign; for
            // example, TotalTransAmount 500 and TotalPayAmount 200 give 300.
            System.Decimal totalPaymentAmount = Math.Abs(payment.TotalTransAmount - payment.TotalPayAmount);


            AppliedDetailCollection appliedDetails = new AppliedDetailCollection(payment.Context);
            // Rows that other transactions apply to this payment reduce what is free: with applied
            // amounts -50 and 30, the 300 above becomes 300 - 80 = 220.
            appliedDetails.Load(new Criterion(LedgerEntity.AppliedDetail, AppliedDetailAttributes.AppliedToId, payment.Id));
            totalPaymentAmount -= appliedDetails.Sum(x => Math.Abs(x.Amount));

            // nearest is true for a different set of types than isCredit (Refund and Radiation),
            // and it only changes how CompareTransactionPriority orders the targets.
            bool nearest = payment.TransType == SubLedgerTransactionType.Refund || payment.TransType == SubLedgerTransactionType.Radiation;

            // ToList materializes the sorted order so the trust branch below can remove and
            // reinsert entries.
            System.Collections.Generic.List<AppliedDetail> matterAvailables = payment.AppliedDetails.OrderBy(x => x.AppliedToRef, new Utilities.DelegateComparer<SubLedgerTransaction>(
                (x, y) =>
                {
                    return CompareTransactionPriority(x, y, payment.TransDate, nearest);
                }
            )).ToList();

            if (payment.TransType == SubLedgerTransactionType.Payment
                 && payment.TransMode == SubLedgerTransactionMode.TransfertTrust &&
                 payment.SrcTrans is TrustTransaction)
            {
                var trustTrans = GetLinkedTrustTransactions(payment.SrcTrans as TrustTransaction);
                InvoiceTrustWithdrawalCollection originals = new InvoiceTrustWithdrawalCollection(payment.Context);
                // Each matching invoice is moved to index 0, so ids returned later end up ahead of
                // earlier ones. Ids with no matching detail are ignored.
                foreach (var id in originals.GetIds(InvoiceTrustWithdrawalAttributes.InvoiceId, new Criterion(LedgerEntity.InvoiceTrustWithdrawal, InvoiceTrustWithdrawalAttributes.WithdrawalId, trustTrans.Select(x => x.Id).ToArray(), Criterion.Operators.In, null), true))
                {
                    var matter = matterAvailables.FirstOrDefault(x => x.AppliedToId == id);
                    if (matter != null)
                    {
                        matterAvailables.Remove(matter);
                        matterAvailables.Insert(0, matter);
                    }
                }
            }


            // In this pass the normalized balance is negative, so Math.Min returns that balance
            // and subtracting it raises the free amount. For example, with 100 free and balances
            // -20, 50 and 80, the amount becomes 120 here, and the next pass assigns 50 and then
            // 70.
            foreach (AppliedDetail appliedDetail in matterAvailables.Where(x => x.AppliedToRef.Balance.Normalize(isCredit).AmountIsNegative(false)))
            {
                decimal amount = appliedDetail.AppliedToRef.Balance.Normalize(isCredit);
                if (amount.AmountIsNotZero())
                {
                    decimal subAmount = Math.Min(totalPaymentAmount, amount);
                    totalPaymentAmount -= subAmount;
                    appliedDetail.Amount = subAmount.Normalize(isCredit);
                    // Called after Amount is set, so the spread uses the newly assigned value.
                    appliedDetail.SpreadAmountByRatio(true);
                }
            }

            // Once the free amount reaches zero, Math.Min yields 0, so every remaining detail has
            // its Amount overwritten with zero rather than left as it was.
            foreach (AppliedDetail appliedDetail in matterAvailables.Where(x => x.AppliedToRef.Balance.Normalize(isCredit).AmountIsPositive(true)))
            {
                decimal amount = appliedDetail.AppliedToRef.Balance.Normalize(isCredit);
                if (amount.AmountIsNotZero())
                {
                    decimal subAmount = Math.Min(totalPaymentAmount, amount);
                    totalPaymentAmount -= subAmount;
                    appliedDetail.Amount = subAmount.Normalize(isCredit);
                    appliedDetail.SpreadAmountByRatio(true);
                }
            }

        }

        /// <summary>
        /// Same allocation as the overload above, but over a caller-supplied set of details, and
        /// using the payer's own balance when a payor pays for a client transaction.
        /// </summary>
        public static void AutoApplyPayment(SubLedgerTransaction payment, IEnumerable<AppliedDetail> appliedDetails)
        {

            bool payorContext = false;
            // A null ActorId becomes 0 before it is passed to GetPayerBalance.
            int actorId = payment.ActorId ?? 0;
            // payorContext is set only for a ClientTransaction flagged ByPayor; for any other
            // payment the target's full balance is used.
            if (payment is ClientTransaction && payment.CastTo<ClientTransaction>().ByPayor)
            {
                payorContext = true;
            }

            bool isCredit = payment.TransType == SubLedgerTransactionType.Refund || payment.TransType == SubLedgerTransactionType.SupplierRefund;
            System.Decimal totalPaymentAmount = Math.Abs(payment.TotalTransAmount - payment.TotalPayAmount);
            AppliedDetailCollection appliedDetailsAll = new AppliedDetailCollection(payment.Context);
            appliedDetailsAll.Load(new Criterion(LedgerEntity.AppliedDetail, AppliedDetailAttributes.AppliedToId, payment.Id));
            totalPaymentAmount -= appliedDetailsAll.Sum(x => Math.Abs(x.Amount));

            bool nearest = payment.TransType == SubLedgerTransactionType.Refund || payment.TransType == SubLedgerTransactionType.Radiation;

            System.Collections.Generic.List<AppliedDetail> matterAvailables = appliedDetails.OrderBy(x => x.AppliedToRef, new Utilities.DelegateComparer<SubLedgerTransaction>(
                (x, y) =>
                {
                    return CompareTransactionPriority(x, y, payment.TransDate, nearest);
                }
            )).ToList();

            if (payment.TransType == SubLedgerTransactionType.Payment
                 && payment.TransMode == SubLedgerTransactionMode.TransfertTrust &&
                 payment.SrcTrans is TrustTransaction)
            {
                var trustTrans = GetLinkedTrustTransactions(payment.SrcTrans as TrustTransaction);
                InvoiceTrustWithdrawalCollection originals = new InvoiceTrustWithdrawalCollection(payment.Context);
                foreach (var id in originals.GetIds(InvoiceTrustWithdrawalAttributes.InvoiceId, new Criterion(LedgerEntity.InvoiceTrustWithdrawal, InvoiceTrustWithdrawalAttributes.WithdrawalId, trustTrans.Select(x => x.Id).ToArray(), Criterion.Operators.In, null), true))
                {
                    var matter = matterAvailables.FirstOrDefault(x => x.AppliedToId == id);
                    if (matter != null)
                    {
                        matterAvailables.Remove(matter);
                        matterAvailables.Insert(0, matter);
                    }
                }
            }


            // The pass is still chosen by the target's full Balance, while the amount comes from
            // the payer balance in payor context, so the two can differ in sign.
            foreach (AppliedDetail appliedDetail in matterAvailables.Where(x => x.AppliedToRef.Balance.Normalize(isCredit).AmountIsNegative(false)))
            {
                decimal amount = appliedDetail.AppliedToRef.Balance.Normalize(isCredit);
                if (payorContext)
                {
                    // Requires every AppliedToRef to be a ClientTransaction when payorContext is
                    // set, because it is cast unconditionally.
                    amount = appliedDetail.AppliedToRef.CastTo<ClientTransaction>().GetPayerBalance(actorId, payment.Id).Normalize( isCredit);
                }
                if (amount.AmountIsNotZero())
                {
                    decimal subAmount = Math.Min(totalPaymentAmount, amount);
                    totalPaymentAmount -= subAmount;
                    appliedDetail.Amount = subAmount.Normalize(isCredit);
                    appliedDetail.SpreadAmountByRatio(true);
                }
            }

            // As in the first overload, details reached after the free amount is used up get
            // Amount set to zero.
            foreach (AppliedDetail appliedDetail in matterAvailables.Where(x => x.AppliedToRef.Balance.Normalize(isCredit).AmountIsPositive(true)))
            {
                decimal amount = appliedDetail.AppliedToRef.Balance.Normalize(isCredit);
                if (payorContext)
                {
                    amount = appliedDetail.AppliedToRef.CastTo<ClientTransaction>().GetPayerBalance(actorId, payment.Id).Normalize(isCredit);
                }

                if (amount.AmountIsNotZero())
                {
                    decimal subAmount = Math.Min(totalPaymentAmount, amount);
                    totalPaymentAmount -= subAmount;
                    appliedDetail.Amount = subAmount.Normalize(isCredit);
                    appliedDetail.SpreadAmountByRatio(true);
                }
            }

        }

        /// <summary>
        /// Creates new AppliedDetail rows from payment to each available transaction instead of
        /// updating existing rows, and stops once nothing is left to apply.
        /// </summary>
        public static void AutoApplyPayment(SubLedgerTransaction payment, IEnumerable<SubLedgerTransaction> availables)
        {
            bool isCredit = payment.TransType == SubLedgerTransactionType.Refund || payment.TransType == SubLedgerTransactionType.SupplierRefund;
            System.Decimal totalPaymentAmount = Math.Abs(payment.TotalTransAmount - payment.TotalPayAmount);
            AppliedDetailCollection appliedDetails = new AppliedDetailCollection(payment.Context);
            appliedDetails.Load(new Criterion(LedgerEntity.AppliedDetail, AppliedDetailAttributes.AppliedToId, payment.Id));
            totalPaymentAmount -= appliedDetails.Sum(x => Math.Abs(x.Amount));
            // Existing rows on the payment reduce the free amount by the sum of their amounts; for
            // example, existing amounts 30 and 20 turn 220 into 170.
            var existing = payment.AppliedDetails.Sum(x => -x.Amount);
            totalPaymentAmount += existing;
            bool nearest = payment.TransType == SubLedgerTransactionType.Refund || payment.TransType == SubLedgerTransactionType.Radiation;
            System.Collections.Generic.List<SubLedgerTransaction> matterAvailables = availables.OrderBy(x => x, new Utilities.DelegateComparer<SubLedgerTransaction>(
                (x, y) =>
                {
                    return CompareTransactionPriority(x, y, payment.TransDate, nearest);
                }
            )).ToList();


            if (payment.TransType == SubLedgerTransactionType.Payment
                 && payment.TransMode == SubLedgerTransactionMode.TransfertTrust &&
                 payment.SrcTrans is TrustTransaction)
            {
                var trustTrans = GetLinkedTrustTransactions(payment.SrcTrans as TrustTransaction);
                InvoiceTrustWithdrawalCollection originals = new InvoiceTrustWithdrawalCollection(payment.Context);
                foreach (var id in originals.GetIds(InvoiceTrustWithdrawalAttributes.InvoiceId, new Criterion(LedgerEntity.InvoiceTrustWithdrawal, InvoiceTrustWithdrawalAttributes.WithdrawalId, trustTrans.Select(x => x.Id).ToArray(), Criterion.Operators.In, null), true))
                {
                    var matter = matterAvailables.FirstOrDefault(x => x.Id == id);
                    if (matter != null)
                    {
                        matterAvailables.Remove(matter);
                        matterAvailables.Insert(0, matter);
                    }
                }
            }

            // The Where clause is evaluated lazily and checks each target's current Balance as the
            // loop reaches it.
            foreach (var matter in matterAvailables.Where(x => x.Balance.Normalize(isCredit).AmountIsNegative(false)))
            {
                decimal amount = matter.Balance.Normalize(isCredit);
                if (amount.AmountIsNotZero())
                {
                    decimal subAmount = Math.Min(totalPaymentAmount, amount);
                    // Skips creating a row when nothing is left to apply, so no zero-amount
                    // details are added.
                    if (subAmount.AmountIsNotZero())
                    {
                        totalPaymentAmount -= subAmount;

                        AppliedDetail detail = new AppliedDetail(payment.Context);
                        detail.SourceRef = payment;
                        detail.AppliedToRef = matter;
                        detail.Amount = subAmount.Normalize(isCredit);
                        detail.SpreadAmountByRatio(true);
                        // New details are appended after any existing ones; existing rows are
                        // neither removed nor changed.
                        payment.AppliedDetails.Add(detail);
                    }
                }
            }

            foreach (var matter in matterAvailables.Where(x => x.Balance.Normalize(isCredit).AmountIsPositive(true)))
            {
                decimal amount = matter.Balance.Normalize(isCredit);
                if (amount.AmountIsNotZero())
                {
                    decimal subAmount = Math.Min(totalPaymentAmount, amount);
                    if (subAmount.AmountIsNotZero())
                    {
                        totalPaymentAmount -= subAmount;

                        AppliedDetail detail = new AppliedDetail(payment.Context);
                        detail.SourceRef = payment;
                        detail.AppliedToRef = matter;
                        detail.Amount = subAmount.Normalize(isCredit);
                        detail.SpreadAmountByRatio(true);
                        payment.AppliedDetails.Add(detail);
                    }
                    // The early exit exists only in the positive pass, so the negative pass always
                    // visits every credit target.
                    if (totalPaymentAmount.AmountIsZero()) break;
                }
            }
        }    

        /// <summary>
        /// Returns Success without calling ClearTransactionsAppliedDetails when no transaction
        /// matches the filter.
        /// </summary>
        public static Status ClearMattersAppliedDetails(Context context, IEnumerable<int> matterIds, bool includeRadiation = false, bool ignoreGL = false)
        {
            Status s = Status.Success;
            SubLedgerTransactionCollection trans = new SubLedgerTransactionCollection(context);
            Criteria filter = new Criteria();
            // With null matterIds there is no matter restriction, so every non-canceled
            // transaction is selected, and no FixBalance call is made afterwards.
            if (matterIds != null)
            {
                filter.Add(
                    new Criterion(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.MatterId, matterIds.ToArray(), Criterion.Operators.In, null),
                    Criteria.LogicalOperartors.And);
            }

            // Treats a null IsCanceled the same as false, so transactions with the flag unset are
            // still included.
            Criteria childFilter = new Criteria();
            childFilter.Add(new Criterion(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.IsCanceled, false, Criterion.Operators.Equal, null), Criteria.LogicalOperartors.And);
            childFilter.Add(new Criterion(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.IsCanceled, null, Criterion.Operators.IsNull, null), Criteria.LogicalOperartors.Or);

            filter.Add(childFilter, Criteria.LogicalOperartors.And);

            List<int> ids = trans.GetIds(null, filter, true);
           
            if (ids.Any())
            {
                s = ClearTransactionsAppliedDetails(context, ids, includeRadiation, ignoreGL);
            }
            // FixBalance runs for every given matter, including matters that had no matching
            // transactions, and its result does not change the returned status.
            if (matterIds != null)
            {
                foreach (var matterId in matterIds)
                {
                    FixBalance(context, matterId);
                }
            }
            return s;
        }
    }
}
