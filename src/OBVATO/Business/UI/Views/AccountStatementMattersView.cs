/*
 * Displays a read-only, single-selection grid of account-statement matters, one row per
 * AccountStatementMatterModel, with identifying text, balance and interest amounts, and the last
 * statement and interest-invoice dates. The constructor defines every column and turns on the
 * footer. The two amount columns bind their footers to the BalanceReceivableTotal and
 * CalculatedInterestTotal sums below. It then adds two yes/no delegate filters and preselects the
 * managed-statement one. GetId gives the base view each row's identity as its matter id.
 */
namespace OBVATO.Business.UI.Views
{
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Collections.Generic;

    using Core;
    using Core.UI;
    using OBVATO.Business.Model;
    using Core.DataObjects;
    using Core.Filter;
    using Utilities.Extensions;

    public class AccountStatementMattersView : JCCollectionView
	{
        public AccountStatementMattersView(List<AccountStatementMatterModel> collection, Context context)
            : base(collection, context, null, false)
        {
            ModelUniqueTag = "AccountStatementMattersView";

            ColumnDefinitions.Add(
                new JCTextColumnDefinition(FinanceStrings.FinanceMatterNumber, "MatterNumber", true, false)
                {
                    IsReadOnly = true,
                    IsSortable = true,
                    Width = 100
                });

            ColumnDefinitions.Add(
                new JCTextColumnDefinition(FinanceStrings.FinanceCustomer, "ClientName", true, false)
                {
                    IsReadOnly = true,
                    IsSortable = true
                });

            ColumnDefinitions.Add(
                new JCTextColumnDefinition(FinanceStrings.FinanceDesc, "MatterDescription", true, false)
                {
                    IsReadOnly = true,
                    IsSortable = true,
                    MaxWidth = 250,
                });

            ColumnDefinitions.Add(
                new JCTextColumnDefinition(FinanceStrings.FinanceERD, "ERDName", true, true)
                {
                    IsReadOnly = true,
                    IsSortable = true
                });

            // The footer binds by name to the BalanceReceivableTotal property below, so renaming
            // that property breaks the total. Both the cell and the footer use N2, so 1234.5 shows
            // as 1,234.50 under an en-US culture.
            ColumnDefinitions.Add(
               new JCDecimalColumnDefinition(FinanceStrings.FinanceBalanceReceivable, "BalanceReceivable", false, false)
               {
                   IsReadOnly = true,
                   IsSortable = true,
                   StringFormat = "N2",
                   HorizontalAlignment = HorizontalAlignment.Right,
                   VerticalAlignment = VerticalAlignment.Center,
                   FooterBindingName = "BalanceReceivableTotal",
                   FooterStringFormat = "N2"
               });

            // The footer binds by name to CalculatedInterestTotal, formatted the same way as the
            // balance column.
            ColumnDefinitions.Add(
                new JCDecimalColumnDefinition(FinanceStrings.AccStatementCalcInterests, "CalculatedInterest", false, false)
                {
                    IsReadOnly = true,
                    IsSortable = true,
                    StringFormat = "N2",
                    HorizontalAlignment = HorizontalAlignment.Right,
                    VerticalAlignment = VerticalAlignment.Center,
                    FooterBindingName = "CalculatedInterestTotal",
                    FooterStringFormat = "N2"
                });

            ColumnDefinitions.Add(
                new JCDateColumnDefinition(FinanceStrings.AccStatementLastStatement, "LastNoticeDate", Context, false, false)
                {
                    IsReadOnly = true,
                    IsSortable = true
                });

            ColumnDefinitions.Add(
                new JCDateColumnDefinition(FinanceStrings.AccStatementLastInvoice, "LastInterestInvoiceDate", Context, false, false)
                {
                    IsReadOnly = true,
                    IsSortable = true
                });

            // Single selection means one matter row at a time can be selected.
            AllowSelectionMultiple = false;
            IsFooterVisible = true;

            InitializeCustomFilters(typeof(AccountStatementMatterModel));

            // A row is labelled No when BalanceReceivable.AmountIsNegative(true) holds and Yes
            // otherwise, so a balance of -10.00 falls under No.
            CustomFilters.Add(new JCDelegateFilter(FinanceStrings.FinanceBalanceReceivable, x => ((AccountStatementMatterModel)x).BalanceReceivable.AmountIsNegative(true) ? CoreStrings.TxtNo : CoreStrings.TxtYes, null));
            // This filter maps the ManageStatement flag to the Yes and No texts; the selection
            // string below relies on its label.
            CustomFilters.Add(new JCDelegateFilter(BUIStrings.ManageAccountStatement, x => ((AccountStatementMatterModel)x).ManageStatement ? CoreStrings.TxtYes : CoreStrings.TxtNo, null));
            // The selection string is built as "label:value" from this filter's label and the Yes
            // text, so it must match the delegate filter just added.
            InitSelection(BUIStrings.ManageAccountStatement + ":" + CoreStrings.TxtYes, true);
        }

        /// <summary>
        /// Enumerable.Sum over an empty list returns 0, so the footer shows 0.00 when there are no
        /// rows.
        /// </summary>
        public decimal BalanceReceivableTotal => (Collection as List<AccountStatementMatterModel>).Sum(x => x.BalanceReceivable);

        public decimal CalculatedInterestTotal => (Collection as List<AccountStatementMatterModel>).Sum(x => x.CalculatedInterest);

        /// <summary>
        /// Rows are identified by MatterId, so two models with the same matter count as the same
        /// item to the base view.
        /// </summary>
        protected override object GetId(object item) => ((AccountStatementMatterModel)item).MatterId;

        protected override FrameworkElement GetDefaultControl() => base.GetDefaultControl();

    }

}
