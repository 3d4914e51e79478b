/*
 * Builds the finance menu for one or more matters: a toolbar with report and balance-today
 * buttons, and a default control bound to this model that shows a financial summary. The first
 * matter id is resolved into m_Matter in the constructor. IsForSupplier is computed once and
 * cached; it picks the supplier or client layout, the kind of summary update and the transaction
 * type to create. A handler registered on the global data-object notifier in the constructor, and
 * removed when the window closes, updates the summary when a transaction, the matter or its client
 * changes. Each command is created on first access and cached.
 */
using OBVATO.Business.Model;
using OBVATO.Business.UI.Control;
using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;
using OBVATO.Reporting;
using OBVATO.Reporting.BusinessTools;
using OBVATO.Utilities;
using OBVATO.Utilities.DataBaseTools;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace OBVATO.Business.UI
{
    public class JCMatterFinanceMenuModel : JCStandardMenuView
    {
        public JCMatterFinanceMenuModel(int[] matterIds, Context context, ContainerModel container) : base("Finance", new JCIcon("DollarIcon"), context, container)
        {
            m_MatterIds = matterIds;
            // For an empty array FirstOrDefault gives 0, and 0 leaves m_Matter null, so the change
            // handler then returns at once.
            int matterId = m_MatterIds.FirstOrDefault();
            m_Matter = matterId != 0 ? Singleton<MatterCreator>.Instance.Create(matterId, context) : null;
            this.LeftToolbarItems.Add(new JCStandardToolbarItemModel(Singleton<JCCoreResource>.Instance.Dictionary["PrintPreviewButton"] as Style, SendToReportCommand, BUIStrings.ReportMenuTitle));
            this.LeftToolbarItems.Add(new JCStandardToolbarItemModel(GetBalanceTodayCommandButton(), null));
            // This registration is removed in OnWindowClosing.
            DataObjectNotifier.AddHandler(DataObjectNotifier_Changed);
        }
        protected override void OnWindowClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            DataObjectNotifier.RemoveHandler(DataObjectNotifier_Changed);
            base.OnWindowClosing(sender, e);
        }
        protected override System.Windows.FrameworkElement GetDefaultControl()
        {
            // A new summary is built each time the default control is requested, and its amounts
            // are computed at once. Both controls bind to this model, not to the summary.
            Summary = new FinancialSummaryModel(this.Context, m_MatterIds, false);
            UpdateSummary();
            if (IsForSupplier)
            {
                var control = new SupplierFinanceMenuControl();
                control.DataContext = this;

                return control;
            }
            else
            {
                var control = new FinanceMenuControl();
                control.DataContext = this;

                return control;
            }
        }

        public FinancialSummaryModel Summary
        {
            get { return m_Summary; }
            set
            {
                // Change notification is raised only for a different instance, so bindings through
                // Summary, such as the balance-today toggle, follow a replaced summary.
                if (m_Summary != value)
                {
                    m_Summary = value;
                    NotifyPropertyChanged(nameof(Summary));
                }
            }
        }
        FinancialSummaryModel m_Summary;

        /// <summary>
        /// Created on first access from the first matter id and the Summary of that moment, then
        /// cached; it keeps that summary even if Summary is later replaced. First requires at least
        /// one matter id.
        /// </summary>
        public JCFamiliesTransactionsModel Families
        {
            get
            {
                if (m_Families == null)
                {
                    var matter = Singleton<MatterCreator>.Instance.Create(m_MatterIds.First(), Context);
                    m_Families = new JCFamiliesTransactionsModel(Context, this.Summary, matter);
                }
                return m_Families;
            }
        }
        JCFamiliesTransactionsModel m_Families;

        /// <summary>
        /// Supplier mode needs exactly one matter id whose matter has the Supplier type system id;
        /// a null array, no ids or several ids give false. The result is cached after the first
        /// read, so a later change of the matter type is not seen.
        /// </summary>
        public bool IsForSupplier
        {
            get
            {
                if (m_IsForSupplier == null)
                {
                    if (m_MatterIds != null && m_MatterIds.Length == 1)
                    {
                        var matter = Singleton<MatterCreator>.Instance.Create(m_MatterIds[0], Context);
                        m_IsForSupplier = matter != null && matter.MatterTypeSystemId == MatterTypeSystemIds.Supplier;
                    }
                    else
                    {
                        m_IsForSupplier = false;
                    }
                }
                return m_IsForSupplier.GetValueOrDefault();
            }
        }
        bool? m_IsForSupplier;

        private int[] m_MatterIds { get; set; }
        private Matter m_Matter { get; set; }

        /// <summary>
        /// Returns at once without a resolved matter. Only the first matter id is watched. A new
        /// transaction for that matter recomputes the amounts; a change to the matter itself, or to
        /// the client whose actor matches the matter's client, refreshes only the credit section.
        /// Example: a new IndexedSubLedgerTransaction with MatterId equal to m_Matter.Id calls
        /// UpdateSummary, one for another matter is ignored, and an edited existing transaction
        /// fails the IsNew test.
        /// </summary>
        private void DataObjectNotifier_Changed(object sender, DataObjectChangedEventArgs e)
        {
            if (m_MatterIds.Count() == 0 || m_Matter == null)
                return;
            // The client is looked up on every notification, before the event type is checked.
            Intervenor intervenor = Core.BusinessTools.BTIntervenor.GetClient(m_Matter);
            if (e.Data is IndexedSubLedgerTransaction && e.IsNew)
            {
                IndexedSubLedgerTransaction transaction = e.Data as IndexedSubLedgerTransaction;
                if (m_Matter.Id == transaction.MatterId)
                {
                    UpdateSummary();
                }
            }
            else if (e.Data is Matter && e.Data.Id == m_Matter.Id)
            {
                this.Summary.UpdateCreditSection();
            }
            else if (e.Data is ClientBO && intervenor != null && (e.Data as ClientBO).ActorId == intervenor.ActorId)
            {
                this.Summary.UpdateCreditSection();
            }
        }
        /// <summary>
        /// Supplier matters recompute supplier amounts; all others recompute client amounts.
        /// </summary>
        private void UpdateSummary()
        {
            if (IsForSupplier)
                Summary.UpdateSupplierAmount();
            else
                Summary.UpdateAmount();
        }

        public ICommand AddItemCommand
        {
            get
            {
                if (m_AddItemCommand == null)
                    m_AddItemCommand = new NamedRelayCommand(UIStrings.AddItemCommand, x => ExecuteAddItem(x), x => CanExecuteAddItem(x), JCClientValidationType.ExtendedValidation, JCSecurityLevel.Write);
                return m_AddItemCommand;
            }
        }
        RelayCommand m_AddItemCommand;

        /// <summary>
        /// Runs the create-transaction menu's DoCommand directly, with a supplier or client main
        /// type taken from IsForSupplier.
        /// </summary>
        protected void ExecuteAddItem(object parameter)
        {
            FinanceTransactionMainType mainType = IsForSupplier ? FinanceTransactionMainType.Supplier : FinanceTransactionMainType.Client;
            var menu = new JCCreateFinanceTransactionMenu(m_MatterIds, mainType, Context);
            menu.DoCommand.Execute(null);
        }
        /// <summary>
        /// Adding is allowed only for exactly one matter id.
        /// </summary>
        protected virtual bool CanExecuteAddItem(object parameter)
        {
            return m_MatterIds != null && m_MatterIds.Length == 1;
        }


        public ICommand UpdateFinanceAmountCommand
        {
            get
            {
                if (m_UpdateFinanceAmountCommand == null)
                {
                    m_UpdateFinanceAmountCommand = new NamedRelayCommand("", ExecuteUpdateFinanceAmountCommand, CanExecuteUpdateFinanceAmountCommand, JCClientValidationType.ExtendedValidation, JCSecurityLevel.Write);
                }
                return m_UpdateFinanceAmountCommand;
            }
        }
        ICommand m_UpdateFinanceAmountCommand;
        /// <summary>
        /// Recomputes the amounts the same way UpdateSummary does, but does nothing when there is
        /// no summary.
        /// </summary>
        private void ExecuteUpdateFinanceAmountCommand(object parameter)
        {
            if (Summary != null)
            {
                if (IsForSupplier)
                    Summary.UpdateSupplierAmount();
                else
                    Summary.UpdateAmount();

            }
        }
        private Boolean CanExecuteUpdateFinanceAmountCommand(object parameter)
        {
            return true;
        }


        public ICommand SendToReportCommand
        {
            get
            {
                if (m_SendToReportCommand == null)
                    m_SendToReportCommand = new NamedRelayCommand(BUIStrings.ReportMenuTitle, x => ExecuteSendToReportCommand(x), x => CanExecuteSendToReportCommand(x), JCClientValidationType.ExtendedValidation, JCSecurityLevel.Write);
                return m_SendToReportCommand;
            }
        }
        ICommand m_SendToReportCommand;
        /// <summary>
        /// Creates the builder with id 209, hands it all the stored matter ids and shows the
        /// report.
        /// </summary>
        private void ExecuteSendToReportCommand(object parameter)
        {
            var builder = BTBuilder.NewInstance(209, this.Context);
            builder.MatterIds = m_MatterIds;
            JCBusinessReportingHelper.ShowReport(builder);
        }
        private Boolean CanExecuteSendToReportCommand(object parameter)
        {
            return true;
        }
        public ICommand BalanceTodayCommand
        {
            get
            {
                if (m_BalanceTodayCommand == null)
                {
                    m_BalanceTodayCommand = new NamedRelayCommand("En date du jour", ExecuteBalanceTodayCommand, CanExecuteBalanceTodayCommand, JCClientValidationType.ExtendedValidation, JCSecurityLevel.Write);
                }
                return m_BalanceTodayCommand;
            }
        }
        ICommand m_BalanceTodayCommand;
        /// <summary>
        /// Flips the summary's as-of-today flag; the toolbar toggle binds two-way to the same
        /// property, so both stay in step.
        /// </summary>
        private void ExecuteBalanceTodayCommand(object parameter)
        {
            if (Summary != null)
            {
                Summary.SummaryToday = !Summary.SummaryToday;
            }
        }
        private Boolean CanExecuteBalanceTodayCommand(object parameter)
        {
            return Summary != null;
        }

        /// <summary>
        /// The toggle button has no command: its IsChecked is bound two-way to Summary.SummaryToday
        /// and writes back on each change. Its DataContext is this model, so the path resolves
        /// against the current Summary.
        /// </summary>
        private FrameworkElement GetBalanceTodayCommandButton()
        {
            var content = new System.Windows.Controls.Primitives.ToggleButton();
            var commandBinding = new Binding("Summary.SummaryToday") { Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged };
            content.SetBinding(ToggleButton.IsCheckedProperty, commandBinding);
            content.SetValue(FrameworkElement.StyleProperty, Singleton<JCCoreResource>.Instance.Dictionary["BalanceTodayToggleButton"] as Style);
            content.SetValue(System.Windows.Controls.Control.BackgroundProperty, Brushes.Transparent);
            content.DataContext = this;
            return content;
        }

    }
}
