/*
 * Builds the capital register for one share category. It first loads conversion transactions that
 * credit the category's accounts and are not already in the caller's list, and appends them to
 * that list. It then walks the dated transactions by day and by operation, creating one register
 * row per transaction, each chained to the row created before it. Several rows for the same day
 * and operation are collapsed into one displayed row. RpCapitalRegisterItems computes each row's
 * running share count, capital and per-share value.
 */
using OBVATO.Core.Corporate.DataObjects;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Reporting.Builder;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.BusinessTools;
using OBVATO.Utilities.Extensions;
using System;

namespace OBVATO.Reporting.Data.Corpo
{
    public class RpCapitalRegister
    {
        /// <summary>
        /// allTransactions is changed in place: the loaded conversions are appended to it, so the
        /// caller sees them. The whole list is also handed to every row for its capital total.
        /// </summary>
        public RpCapitalRegister(AccountsByCategory item, List<ShareTransaction> allTransactions)
        {
            ShareCategory category = item.Category;
            this.CategoryName = category.Name;
            this.CategorySerie = category.Series;
            this.CorpoActorName = category.Corporation != null && category.Corporation.Actor != null ? category.Corporation.Actor.DisplayName : string.Empty;
            Transactions = new List<RpCapitalRegisterItems>();
            AllTransactions = new List<RpCapitalRegisterItems>();

            var conv = new ShareTransactionCollection(category.Context);
            // The criteria are ANDed: same corporation, a conversion operation type, credited to
            // one of this category's accounts, and an Id not already in allTransactions, so a
            // transaction is never added twice.
            var allConv = new Criteria();
            allConv.Add(new Criterion(CorporateEntities.ShareTransaction, ShareTransactionAttributes.CorporationId, category.CorporationId, Criterion.Operators.EQUAL, null), Criteria.LogicalOperartors.And);
            allConv.Add(new Criterion(CorporateEntities.ShareTransaction, ShareTransactionAttributes.Operation, BTShareTransaction.GetConversionOperationTypes().ToArray(), Criterion.Operators.IN, null), Criteria.LogicalOperartors.And);
            allConv.Add(new Criterion(CorporateEntities.ShareTransaction, ShareTransactionAttributes.CreditAccountId, item.AccountIds.ToArray(), Criterion.Operators.IN, null), Criteria.LogicalOperartors.And);
            allConv.Add(new Criterion(CorporateEntities.ShareTransaction, StandardAttributes.ID, allTransactions.Select(x=>x.Id).ToArray(), Criterion.Operators.NotIn, null), Criteria.LogicalOperartors.And);
            var loadStatus = conv.Load(allConv);
            // If the load does not return OK, the register is built from the passed transactions
            // alone, without any error.
            if (loadStatus == Status.OK)
            {
                var toAdd = conv.ToList();
                allTransactions.AddRange(toAdd);
            }



            // Transactions without a date are skipped. Sorting by date then Id before grouping by
            // calendar day (time ignored) keeps each day's rows in that order, because LINQ
            // GroupBy preserves element order.
            foreach (var grpDate in allTransactions.Where(x => x.Date.HasValue).OrderBy(x => x.Date).ThenBy(x => x.Id).GroupBy(x => x.Date.Value.Date))
            {
                foreach (var grpOps in grpDate.GroupBy(x => x.Operation))
                {
                    List<RpCapitalRegisterItems> listRegisters = new List<RpCapitalRegisterItems>();
                    foreach (var trans in grpOps)
                    {
                        // The previous row is taken from AllTransactions, which holds every row
                        // built, not from Transactions, so the chain continues through rows that
                        // later get collapsed.
                        var last = AllTransactions.Count > 0 ? AllTransactions.Last() : null;
                        RpCapitalRegisterItems arg = new RpCapitalRegisterItems(trans, allTransactions, category, last);
                        AllTransactions.Add(arg);
                        listRegisters.Add(arg);
                    }
                    // One row per day and operation is shown as it is. With several, only the last
                    // is shown, with TotalShares replaced by the group sum. For example, same-day
                    // issues of 100, 50 and 25 give one row of 175 carrying the third row's
                    // running values.
                    if (listRegisters.Count == 1)
                    {
                        Transactions.AddRange(listRegisters);
                    }
                    else if (listRegisters.Count > 1)
                    {
                        var last = listRegisters.Last();
                        last.TotalShares = listRegisters.Sum(x => x.TotalShares);
                        Transactions.Add(last);
                    }
                }
            }
        }
        public string CorpoActorName { get; set; }
        public string CategoryName { get; set; }
        public string CategorySerie { get; set; }
        public List<RpCapitalRegisterItems> Transactions { get; set; }

        /// <summary>
        /// Holds every row in creation order, including those left out of Transactions. It serves
        /// only as the source of the previous row.
        /// </summary>
        List<RpCapitalRegisterItems> AllTransactions { get; set; }

        ShareTransactionCollection ConversionToOtherAccounts { get; set; }

    }
    public class RpCapitalRegisterItems
    {
        /// <summary>
        /// lastTrans is the row built just before this one, or null for the first. It is read only
        /// when shares leave the category through a conversion.
        /// </summary>
        public RpCapitalRegisterItems(ShareTransaction trans, IEnumerable<ShareTransaction> allTrans, ShareCategory category, RpCapitalRegisterItems lastTrans)
        {
            Context = trans.Context;
            this.TransDate = trans.Date;
            this.TransType = trans.Operation.GetEnumDescription();
            this.TotalShares = trans.CreditedQuantity;
            
            // Handles a conversion whose credited account belongs to another category, meaning
            // shares leave this one. Shares become the previous count minus the debited quantity,
            // and capital is that count times the previous per-share value, or 0 if that value is
            // not positive. For example, 1000 shares at 2.5 with 200 debited gives 800 shares and
            // 2000 of capital.
            if(trans.CreditAccount.CategoryId != category.Id && trans.IsConversion())
            {
                this.TotalShares = trans.CreditedQuantity;
                var lastShares = lastTrans != null ? lastTrans.CurrentShares : 0;
                this.CurrentShares = lastShares - trans.DebitedQuantity;
                var lastCap = lastTrans != null ? lastTrans.CurrentPerShares : 0;
                this.CurrentCapitals = lastCap > 0 ? lastCap * this.CurrentShares : 0;
                this.ConversionCreditAccountName = trans.CreditAccount.Category.Name;
                this.ConversionCreditAccountSerie = trans.CreditAccount.Category.Series;
            }
            else
            {
                // A conversion into this category records which category the shares came from.
                if (trans.IsConversion()){
                    this.ConversionDebitAccountName = trans.DebitAccount.Category.Name;
                    this.ConversionDebitAccountSerie = trans.DebitAccount.Category.Series;
                }
                this.CurrentShares = BTShareCategory.GetCapitalShareTotal(trans, category);
                this.CurrentCapitals = BTShareCategory.GetCapitalSharesTotalAmount(trans, allTrans.ToList());
            }

            // Avoids dividing by zero shares, which would throw DivideByZeroException for
            // decimals.
            if(this.CurrentShares == 0)
            {
                this.CurrentPerShares = 0;
            }
            else
            {
                this.CurrentPerShares = this.CurrentCapitals / this.CurrentShares;
            }

            if (this.TransDate.HasValue)
            {
                // Only hour and minute are checked, so a time of 00:00:30 still counts as
                // midnight.
                this.TransAtMidnight = this.TransDate.Value.Minute == 0 && this.TransDate.Value.Hour == 0;
            }
        }

        /// <summary>
        /// Whole values print as plain integers, so 175.000 becomes "175". Other values use the
        /// context culture with up to five decimals, so 12.5 keeps its fraction.
        /// </summary>
        string FormatNumber(decimal number)
        {
            decimal decimalPart = number - Math.Truncate(number);
            if (decimalPart.AmountIsZero())
            {
                return ((int)number).ToString();
            }
            return number.ToCorporativeNumber(Context.Culture, "0.#####");
        }

        /// <summary>
        /// Taken from the source transaction and used only for the culture in FormatNumber.
        /// </summary>
        Context Context { get; set; }

        public DateTime? TransDate { get; set; }

        public bool TransAtMidnight { get; set; }

        /// <summary>
        /// Each formatted property is recomputed on every read, so it reflects later changes such
        /// as the collapsed TotalShares.
        /// </summary>
        public string TotalSharesFormatted
        {
            get
            {
                return this.FormatNumber(this.TotalShares);
            }
        }
        public decimal TotalShares { get; set; }

        public string TransType { get; set; }

        public string ConversionCreditAccountName { get; set; }
        public string ConversionCreditAccountSerie { get; set; }
        public string ConversionDebitAccountName { get; set; }
        public string ConversionDebitAccountSerie { get; set; }
        public string CurrentSharesFormatted
        {
            get
            {
                return this.FormatNumber(this.CurrentShares);
            }
        }

        public decimal CurrentShares { get; set; }

        public string CurrentCapitalsFormatted
        {
            get
            {
                return this.FormatNumber(this.CurrentCapitals);
            }
        }
        public decimal CurrentCapitals { get; set; }

        public string CurrentPerSharesFormatted
        {
            get
            {
                return this.FormatNumber(this.CurrentPerShares);
            }
        }
        public decimal CurrentPerShares { get; set; }
    }
}
