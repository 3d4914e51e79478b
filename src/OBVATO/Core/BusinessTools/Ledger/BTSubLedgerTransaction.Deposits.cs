/*
 * Supplies ledger helpers that split a credit's untaxed remainder into two tax totals, recompute
 * stored balances and paid flags for one matter in SQL, map a transaction type to the types it may
 * be applied to, filter financial templates by name, and find cash or check transactions not yet
 * attached to a deposit. The deposit finders build Criteria chains of AND-joined Criterion objects
 * and load a SubLedgerTransactionCollection. For payment-style sources a second query finds trust
 * withdrawals to self, whose results are appended to the first. The methods keep no shared state
 * of their own.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.MetaData;
using OBVATO.Core.Storage;

using OBVATO.Utilities.Extensions;

using System;
using System.Linq;

namespace OBVATO.Core.BusinessTools.Ledger
{
    public static partial class BTSubLedgerTransaction {

        /// <summary>
        /// Returns two tax totals for a credit transaction: Item1 holds the non-GST/HST taxes plus
        /// each applied detail's Tax1Amount, and Item2 holds the GST/HST taxes plus each applied
        /// detail's Tax2Amount.
        /// </summary>
        private static Tuple<decimal,decimal> AutoCalculateCreditTax(SubLedgerTransaction trans) {
            decimal credit1 = 0;
            decimal credit2 = 0;
            // The remainder not yet covered by applied details, with the sign flipped. Example:
            // TotalTransAmount -100 and applied amounts summing to 30 give 100 - 30 = 70.
            decimal amountForTax = -trans.TotalTransAmount - trans.AppliedDetails.Sum(x => x.Amount);
            // A separate copy is passed by ref, so amountForTax keeps its value for the sign check
            // below whatever TaxesFromTotal does to its argument.
            decimal lstAmountForTax = amountForTax;
            if (lstAmountForTax.AmountIsNotZero()) {
                var taxes = TaxesFromTotal(ref lstAmountForTax, trans.TransDate ?? DateTime.Today, trans.MatterRef);
                // Taxes are only added when the remainder is positive. A negative remainder still
                // calls TaxesFromTotal, but its result is ignored.
                if (taxes != null && amountForTax.AmountIsPositive()) {
                    foreach (var tax in taxes) {
                        // GST or HST goes to credit1 and every other tax goes to credit2. The
                        // return statement swaps them, so credit2 comes out as Item1.
                        if (BTTax.IsGSTOrHST(tax.GetTax(trans.Context).SystemId)) {
                            credit1 += tax.ComputedTax;
                        } else {
                            credit2 += tax.ComputedTax;
                        }
                    }
                }
            }
            // Applied details are skipped when the transaction they apply to has a zero total.
            // Note that Tax2Amount is added to the GST/HST total and Tax1Amount to the other
            // total.
            foreach (var applied in trans.AppliedDetails.Where(x => x.AppliedToRef.TotalTransAmount.AmountIsNotZero())) {
                credit1 += applied.Tax2Amount;
                credit2 += applied.Tax1Amount;
            }
            // The order is credit2 then credit1, so callers read Item1 as the non-GST/HST total
            // and Item2 as the GST/HST total.
            return new Tuple<decimal, decimal>(credit2, credit1);
        }

        /// <summary>
        /// Recomputes balance and is_paid for every non-deleted transaction of one matter, then
        /// copies both values into indexed_data.subledger_transaction. All of this runs as one
        /// storage transaction.
        /// </summary>
        public static Status FixBalance(Context context, int matterId)
        {
            // Balance = total_trans_amount - total_pay_amount - live applied amounts targeting
            // this row + live applied amounts sourced from it, with NULLs counted as 0. Example:
            // 500 - 0 - 200 + 0 = 300, so is_paid is false. The statements must stay in this
            // order, because is_paid reads the new balance and the indexed copy reads both values.
            var fixSql =
                @"--Update balance" + Environment.NewLine +
                @" UPDATE ledger.subledger_transaction " +
                @" SET balance = " +
                @"       COALESCE(total_trans_amount,0) - " +
                @"       COALESCE(total_pay_amount,0) -  " +
                @"       COALESCE((SELECT SUM(amount) FROM ledger.applied_detail WHERE deleted = false AND trans_applied_to_id = subledger_transaction.id),0)+ " +
                @"       COALESCE((SELECT SUM(amount) FROM ledger.applied_detail WHERE deleted = false AND trans_source_id = subledger_transaction.id),0)" +
                @" WHERE deleted = false and matter_id = {0};" + Environment.NewLine +
                @" --Update ispaid" + Environment.NewLine +
                @" UPDATE ledger.subledger_transaction " +
                @" SET is_paid = (abs(balance) < 0.0005)" +
                @" WHERE deleted = false and matter_id = {0};" + Environment.NewLine +
                @" --Update indexed data" + Environment.NewLine +
                @" UPDATE indexed_data.subledger_transaction i" +
                @" SET balance = t.balance, is_paid = t.is_paid " +
                @" FROM ledger.subledger_transaction t " +
                @" WHERE i.id = t.id AND        " +
                @"t.trans_type not in (8,9,10,13,17) AND        " +
                @"t.matter_id = {0};";
            // string.Format fills every {0} with the integer matter id. Any literal brace added to
            // this SQL would have to be doubled, or Format would throw.
            fixSql = string.Format(fixSql, matterId);

            // The lambda always returns Status.Success once the command has run. The method
            // returns whatever Transaction reports.
            return context.Storage.Transaction(() => {
                    using (var fixCommand = context.Storage.CreateCommand())
                    {
                        fixCommand.CommandText = fixSql;
                        fixCommand.ExecuteNonQuery();
                    }
                    return Status.Success;
                },false, false);
        }

        
        /// <summary>
        /// Lists the transaction types a source of srcType may be applied against. Each type
        /// matches at most one of the blocks below, and any unlisted type gets an empty list, never
        /// null.
        /// </summary>
        public static System.Collections.Generic.IEnumerable<SubLedgerTransactionType> GetAppliableToTransactionType(SubLedgerTransactionType srcType)
        {
            var types = new System.Collections.Generic.List<SubLedgerTransactionType>();
            // Customer payments, multi-payments, credits and radiations can settle invoices,
            // provisional invoices, accounting invoices and interest.
            if (srcType == SubLedgerTransactionType.Payment || srcType == SubLedgerTransactionType.MultiPayment || srcType == SubLedgerTransactionType.Credit || srcType == SubLedgerTransactionType.Radiation) {
                types.Add(SubLedgerTransactionType.Invoice);
                types.Add(SubLedgerTransactionType.ProvisionalInvoice);
                types.Add(SubLedgerTransactionType.InvoiceAccounting);
                types.Add(SubLedgerTransactionType.Interest);
            }
            // A refund applies back to the credit or payment side: Credit, InvoiceAccounting,
            // Payment or MultiPayment.
            if (srcType == SubLedgerTransactionType.Refund) {
                types.Add(SubLedgerTransactionType.Credit);
                types.Add(SubLedgerTransactionType.InvoiceAccounting);
                types.Add(SubLedgerTransactionType.Payment);
                types.Add(SubLedgerTransactionType.MultiPayment);
            }
            // The supplier and expense-account cases mirror the customer ones, each pairing with
            // its own supplier or expense type.
            if (srcType == SubLedgerTransactionType.SupplierPayment) {
                types.Add(SubLedgerTransactionType.SupplierPurchase);
                types.Add(SubLedgerTransactionType.SupplierCredit);
            }
            if (srcType == SubLedgerTransactionType.SupplierRefund) {
                types.Add(SubLedgerTransactionType.SupplierCredit);
                types.Add(SubLedgerTransactionType.SupplierPayment);
            }
            if (srcType == SubLedgerTransactionType.SupplierCredit) {
                types.Add(SubLedgerTransactionType.SupplierPurchase);
            }
            if (srcType == SubLedgerTransactionType.ExpenseAccountPayment) {
                types.Add(SubLedgerTransactionType.ExpenseAccount);
            }
            return types;
        }

        /// <summary>
        /// Gets the financial templates with similar name.
        /// </summary>
        /// <returns>The financial templates with similar name.</returns>
        /// <param name="type">Type.</param>
        /// <param name="name">Name.</param>
        /// <param name="context">Context.</param>
        public static FinancialTemplateCollection GetSimilarFinancialTemplateName(FinancialTemplateType? type, string name, Context context)
        {
            // Loads templates of the given type, or all templates when type is null. The name
            // filter is then applied in memory.
            var templateCollection = new FinancialTemplateCollection(context);

            if (type != null)
            {
                var criteria = new Criterion(LedgerEntity.FinancialTemplate, FinancialTemplateAttributes.Type, type);
                templateCollection.Load(criteria);
            }
            else
            {
                templateCollection.Load();
            }

            // With no name, the loaded collection itself is returned unfiltered.
            if (string.IsNullOrEmpty(name))
            {
                return templateCollection;
            }

            // A fresh collection receives the matches. Its Tracker is stopped before any entries
            // are added.
            var rsTemplateCollection = new FinancialTemplateCollection(context);
            rsTemplateCollection.Tracker.Stop();

            // This is a case-insensitive substring match on the upper-cased text. Example: "fee"
            // matches a template named "Legal Fees".
            rsTemplateCollection.AddRange(templateCollection.Where(x => x.Name.ToString().ToUpper().Contains(name.ToUpper())));
            return rsTemplateCollection;
        }

        /// <summary>
        /// Load all withdraw trust and all trust transfert cash or check that is not applied to withdraw
        /// </summary>
        public static SubLedgerTransactionCollection LoadAvailableDepositChecks(Context context, DateTime? limit)
        {
            // The first query selects cash or check payments, multi-payments, supplier credits,
            // supplier refunds and external payments. It keeps those with no deposit, a non-zero
            // paid amount, no source transaction and no cancellation.
            SubLedgerTransactionCollection col = new SubLedgerTransactionCollection(context);
            Criteria criteria = new Criteria();
            criteria.Add(new Criterion(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.DepositId , null, Criterion.Operators.IsNull), Criteria.LogicalOperartors.And);
            criteria.Add(new Criterion(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.TotalPayAmount , 0, Criterion.Operators.NotEqual ), Criteria.LogicalOperartors.And);
            criteria.Add(new Criterion(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.SrcTransId , null, Criterion.Operators.IsNull), Criteria.LogicalOperartors.And);
            criteria.Add(new Criterion(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.TransType, new SubLedgerTransactionType[]{SubLedgerTransactionType.Payment,SubLedgerTransactionType.MultiPayment,SubLedgerTransactionType.SupplierCredit,SubLedgerTransactionType.SupplierRefund, SubLedgerTransactionType.ExternalPayment}, Criterion.Operators.In), Criteria.LogicalOperartors.And);
            criteria.Add(new Criterion(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.TransMode, new SubLedgerTransactionMode[]{SubLedgerTransactionMode.Cash, SubLedgerTransactionMode.Check}, Criterion.Operators.In ), Criteria.LogicalOperartors.And);
            criteria.Add(GetNotCanceledTransactionCriteria(), Criteria.LogicalOperartors.And);
            // When limit is null, transactions of every date are returned.
            if (limit != null) {
                criteria.Add(new Criterion(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.TransDate, limit.Value, Criterion.Operators.LessThanOrEqual), Criteria.LogicalOperartors.And);
            }
            col.Load(criteria);

            // The second query adds cash or check trust withdrawals to self that have no deposit
            // and no main trust transaction. The TotalPayAmount and SrcTransId conditions are not
            // applied here.
            SubLedgerTransactionCollection withdraw = new SubLedgerTransactionCollection(context);
             criteria = new Criteria();
            criteria.Add(new Criterion(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.DepositId , null, Criterion.Operators.IsNull), Criteria.LogicalOperartors.And);
            criteria.Add(new Criterion(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.TransType, new SubLedgerTransactionType[]{SubLedgerTransactionType.TrustWithdraw}, Criterion.Operators.In ), Criteria.LogicalOperartors.And);
            criteria.Add(new Criterion(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.TransMode, new SubLedgerTransactionMode[]{SubLedgerTransactionMode.Cash, SubLedgerTransactionMode.Check}, Criterion.Operators.In ), Criteria.LogicalOperartors.And);
            criteria.Add(new Criterion(LedgerEntity.TrustTransaction, TrustTransactionAttributes.MainTransactionId , null, Criterion.Operators.IsNull), Criteria.LogicalOperartors.And);
            criteria.Add(new Criterion(LedgerEntity.TrustTransaction, TrustTransactionAttributes.WithdrawToSelf , true, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
            criteria.Add(GetNotCanceledTransactionCriteria(), Criteria.LogicalOperartors.And);
            if (limit != null) {
                criteria.Add(new Criterion(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.TransDate, limit.Value, Criterion.Operators.LessThanOrEqual), Criteria.LogicalOperartors.And);
            }
            withdraw.Load(criteria);
            // The type sets of the two queries do not overlap, so appending cannot add the same
            // row twice. Neither query is restricted by matter or account.
            foreach (var trans in withdraw) {
                col.Add(trans);
            }
            return col;
        }


        /// <summary>
        /// Reports whether a matter still has cash or check transactions outside any deposit, and
        /// returns their Numbers. The bool is true when either query found at least one.
        /// </summary>
        public static (bool, System.Collections.Generic.IEnumerable<string>) MatterContainsAvailableDepositChecks(int matterId, Context context) {
            System.Collections.Generic.List<string> transactions = new System.Collections.Generic.List<string>();
            SubLedgerTransactionCollection col = new SubLedgerTransactionCollection(context);
            Criteria criteria = new Criteria();
            criteria.Add(new Criterion(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.MatterId, matterId, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
            criteria.Add(new Criterion(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.DepositId , null, Criterion.Operators.IsNull), Criteria.LogicalOperartors.And);
            criteria.Add(new Criterion(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.TotalPayAmount , 0, Criterion.Operators.NotEqual ), Criteria.LogicalOperartors.And);
            // This type list holds only Payment, SupplierCredit and SupplierRefund, and no
            // SrcTransId condition is applied. So it selects a different set than
            // LoadAvailableDepositChecks.
            criteria.Add(new Criterion(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.TransType, new SubLedgerTransactionType[]{SubLedgerTransactionType.Payment,SubLedgerTransactionType.SupplierCredit, SubLedgerTransactionType.SupplierRefund}, Criterion.Operators.In ), Criteria.LogicalOperartors.And);
            criteria.Add(new Criterion(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.TransMode, new SubLedgerTransactionMode[]{SubLedgerTransactionMode.Cash, SubLedgerTransactionMode.Check}, Criterion.Operators.In ), Criteria.LogicalOperartors.And);
            criteria.Add(GetNotCanceledTransactionCriteria(), Criteria.LogicalOperartors.And);
            // Both loads are ordered by ascending id and called with the arguments 0 and 10. The
            // returned Numbers follow that order, with payments first and withdrawals after.
            col.SortDescriptor.Add(LedgerEntity.SubLedgerTransaction, StandardAttributes.Id , SortOrder.Ascending);
            col.Load(criteria, 0, 10);
            transactions.AddRange(col.Select(l => l.Number));

            // The trust-withdrawal query uses the same conditions as in
            // LoadAvailableDepositChecks, limited to this matter and with no date limit.
            col = new SubLedgerTransactionCollection(context);
            criteria = new Criteria();
            criteria.Add(new Criterion(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.MatterId, matterId, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
            criteria.Add(new Criterion(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.DepositId , null, Criterion.Operators.IsNull), Criteria.LogicalOperartors.And);
            criteria.Add(new Criterion(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.TransType, new SubLedgerTransactionType[]{SubLedgerTransactionType.TrustWithdraw}, Criterion.Operators.In ), Criteria.LogicalOperartors.And);
            criteria.Add(new Criterion(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.TransMode, new SubLedgerTransactionMode[]{SubLedgerTransactionMode.Cash, SubLedgerTransactionMode.Check}, Criterion.Operators.In ), Criteria.LogicalOperartors.And);
            criteria.Add(new Criterion(LedgerEntity.TrustTransaction, TrustTransactionAttributes.MainTransactionId , null, Criterion.Operators.IsNull), Criteria.LogicalOperartors.And);
            criteria.Add(new Criterion(LedgerEntity.TrustTransaction, TrustTransactionAttributes.WithdrawToSelf , true, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
            criteria.Add(GetNotCanceledTransactionCriteria(), Criteria.LogicalOperartors.And);
            col.SortDescriptor.Add(LedgerEntity.SubLedgerTransaction, StandardAttributes.Id , SortOrder.Ascending);
            col.Load(criteria, 0, 10);
            transactions.AddRange(col.Select(l => l.Number));

            return (transactions.Any(), transactions);
        }

        /// <summary>
        /// Returns cash or check trust advances on one main account that are not yet in a deposit
        /// and not canceled, optionally up to a date.
        /// </summary>
        public static SubLedgerTransactionCollection LoadAvailableDepositTrust(Context context, int accountId, DateTime? limit)
        {
            SubLedgerTransactionCollection col = new SubLedgerTransactionCollection(context);
            Criteria criteria = new Criteria();
            criteria.Add(new Criterion(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.MainAccountId, accountId, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
            criteria.Add(new Criterion(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.DepositId , null, Criterion.Operators.IsNull), Criteria.LogicalOperartors.And);
            criteria.Add(new Criterion(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.TransType, new SubLedgerTransactionType[]{SubLedgerTransactionType.TrustAdvance}, Criterion.Operators.In ), Criteria.LogicalOperartors.And);
            criteria.Add(new Criterion(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.TransMode, new SubLedgerTransactionMode[]{SubLedgerTransactionMode.Cash, SubLedgerTransactionMode.Check}, Criterion.Operators.In ), Criteria.LogicalOperartors.And);
            // Canceled must be false or NULL, so a missing flag counts as not canceled. The two
            // tests sit in their own Criteria so the OR is combined with the outer conditions as
            // one AND term.
            Criteria subCriteria = new Criteria();
            subCriteria.Add(new Criterion(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.IsCanceled, false ), Criteria.LogicalOperartors.And);
            subCriteria.Add(new Criterion(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.IsCanceled, null, Criterion.Operators.IsNull ), Criteria.LogicalOperartors.Or);
            criteria.Add(subCriteria, Criteria.LogicalOperartors.And);
            // The date condition is inclusive. A null limit leaves the date open.
            if (limit != null) {
                criteria.Add(new Criterion(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.TransDate, limit.Value, Criterion.Operators.LessThanOrEqual), Criteria.LogicalOperartors.And);
            }
            col.Load(criteria);
            return col;
        }
    }
}
