/*
 * Drives a conciliation editor window by binding a GLConciliationModel to a GLConciliationControl.
 * It offers toolbar items and commands to refresh, preview the report, open a calculator, add
 * interest or charges, and check many postings at once, and it wraps the posting list in a sorted
 * GLConciliationPostingCollectionView. That posting view is built lazily, dropped on detach and
 * rebuilt on the next read after attach. Saving can mark the conciliation closed once it balances,
 * then previews the report and closes the container. Editing commands are gated by a read-only
 * flag computed once from the model's CanEdit.
 */
using System.Linq;
using System.Windows;
using OBVATO.Core.BusinessTools;
using OBVATO.Business.Model;
using OBVATO.Classes;
using OBVATO.Core;
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;
using OBVATO.Reporting;
using OBVATO.Reporting.Builder;
using OBVATO.Utilities;
using System.Collections.Generic;
using System.Windows.Input;
using System.Collections.ObjectModel;
using System.ComponentModel;
using OBVATO.Business.UI;
using OBVATO.Utilities.Extensions;
using JetBrains.Annotations;
namespace OBVATO.Business.UI
{
    public class GLConciliationView : BusinessObjectEditView, IJCToolbarMenu
    {
        private ObservableCollection<IJCExecutableItem> m_LeftToolbarItems;
        private ObservableCollection<IJCExecutableItem> m_RightToolbarItems;
        private bool m_AllChecked;
        private bool? m_IsModeConsultationOnly;
        private GLConciliationPostingCollectionView m_ConciliationPostingCollectionView;
        private bool m_TopSectionExpanded;

        public GLConciliationView([NotNull()] GLConciliationModel concil, Context context = null, JCContainerManager containerManager = null) : base(concil, context, containerManager)
        {
            // m_AllChecked is already false, so this first setter call changes nothing and touches
            // no posting.
            this.AllChecked = false;
            this.TopSectionExpanded = true;
        }

        /// <summary>
        /// Opens the control in a 1000 by 1000 window without blocking, so the method returns true
        /// at once whatever the user later does.
        /// </summary>
        public bool ShowDialog(Window owner = null)
        {
            var window = new JCEmptyWindow()
            {
                Width = 1000,
                Height = 1000,
                JCIconPath = JCCoreResource.Instance.Dictionary["ComptabiliteIcon"] as Style
            };

            window.Owner = owner;
            this.ContainerManager.ShowNonModal(window, BUIStrings.Conciliation, ControlView, this);
            return true;
        }

        #region Toobar
        public ObservableCollection<IJCExecutableItem> LeftToolbarItems
        {
            get
            {
                // Built once on first read. The refresh and print preview buttons bind to
                // RefreshCommand and SendToReportCommand, which are themselves created here on
                // demand.
                if (m_LeftToolbarItems == null)
                {
                    m_LeftToolbarItems = new ObservableCollection<IJCExecutableItem>();
                    m_LeftToolbarItems.Add(new JCStandardToolbarItemModel((JCCoreControl.ResourceDictionary["RefreshListButton"] as Style), RefreshCommand, BUIStrings.PreviewTooltip, null));
                    m_LeftToolbarItems.Add(new JCStandardToolbarItemModel((JCCoreControl.ResourceDictionary["PrintPreviewButton"] as Style), SendToReportCommand, BUIStrings.PreviewTooltip, null));
                }
                return m_LeftToolbarItems;
            }
        }
        public ObservableCollection<IJCExecutableItem> RightToolbarItems
        {
            get
            {
                {
                    // Holds only the calculator button and is created once on first read.
                    if (m_RightToolbarItems == null)
                    {
                        m_RightToolbarItems = new ObservableCollection<IJCExecutableItem>();
                        m_RightToolbarItems.Add(new JCStandardToolbarItemModel(JCCoreResource.Instance.Dictionary["CalculatorButton"] as Style, CalculatorCommand, BUIStrings.Calculator, null));
                    }
                    return m_RightToolbarItems;
                }
            }
        }
        #endregion

        #region Bindings
        public bool AllChecked
        {
            get { return m_AllChecked; }
            set
            {
                // Only a real change reaches the postings. It checks or unchecks every row in
                // PostingsCollectionView's collection, which builds that view if it doesn't exist
                // yet, and then notifies bindings.
                if (m_AllChecked != value)
                {
                    m_AllChecked = value;
                    foreach (var item in (this.PostingsCollectionView.Collection as ObservableCollection<GLConciliationPostingCollectionItemModel>))
                    {
                        item.IsChecked = value;
                    }
                    this.NotifyPropertyChanged("AllChecked");
                }
            }
        }

        public bool IsModeConsultationOnly
        {
            get
            {
                // Computed from CanEdit on first read and cached for the life of this view. A
                // later change to the model's CanEdit therefore doesn't reach the save, cancel,
                // interest and charge gates.
                if (!m_IsModeConsultationOnly.HasValue)
                {
                    m_IsModeConsultationOnly = !this.Conciliation.CanEdit;
                }
                return (bool)m_IsModeConsultationOnly;
            }
        }

        public GLConciliationPostingCollectionView PostingsCollectionView
        {
            get
            {
                // Created on first read over the conciliation's Postings and shares this view's
                // ControlView. Rows sort by TransDate and then by Id, so postings on the same date
                // keep a fixed order.
                if (m_ConciliationPostingCollectionView == null)
                {
                    m_ConciliationPostingCollectionView = new GLConciliationPostingCollectionView(this.Conciliation.Postings, this.Context);
                    m_ConciliationPostingCollectionView.ControlView = this.ControlView;
                    m_ConciliationPostingCollectionView.CollectionView.SortDescriptions.Add(new SortDescription("TransDate", ListSortDirection.Ascending));
                    m_ConciliationPostingCollectionView.CollectionView.SortDescriptions.Add(new SortDescription("Id", ListSortDirection.Ascending));
                }
                return m_ConciliationPostingCollectionView;
            }
        }

        public bool TopSectionExpanded
        {
            get { return m_TopSectionExpanded; }
            set
            {
                if (m_TopSectionExpanded != value)
                {
                    m_TopSectionExpanded = value;
                    this.NotifyPropertyChanged("TopSectionExpanded");
                }
            }
        }
        #endregion

        protected override void AttachModel()
        {
            // Raising the change after attach makes bindings read PostingsCollectionView again,
            // which builds it over the new model after DetachModel cleared it.
            base.AttachModel();
            this.NotifyPropertyChanged("PostingsCollectionView");
        }
        protected override void DetachModel()
        {
            base.DetachModel();
            // The posting view is detached from its collection and cleared, so the next read
            // builds a new one over the current model's postings.
            if (m_ConciliationPostingCollectionView != null)
            {
                m_ConciliationPostingCollectionView.DetachCollection();
                m_ConciliationPostingCollectionView = null;
            }
        }

        protected override FrameworkElement GetDefaultControl()
        {
            FrameworkElement element = new GLConciliationControl();
            element.DataContext = this;
            return element;
        }

        protected override bool ExecuteSaveCommand(object parameter)
        {
            this.CanCloseParentWindow = false;

            // Only a valid conciliation whose unbalanced amount is zero can be closed. Yes closes
            // it, No saves it still open, and any other answer, such as Cancel, returns false
            // before anything is saved. An invalid or unbalanced conciliation is always saved
            // open.
            if (this.Model.IsValid() && this.Conciliation.UnbalancedAmount.AmountIsZero())
            {
                var result = JCMsgBox.ShowYesNoCancel(FinanceStrings.ReconciliationCloseMsg, MessageBoxYesNoAction.AllAnswer, "", MessageBoxImage.Question);
                if (result != MessageBoxResult.Yes && result != MessageBoxResult.No)
                {
                    return false;
                }
                this.Conciliation.Closed = (result == MessageBoxResult.Yes);
            }
            else
            {
                this.Conciliation.Closed = false;
            }

            bool saveResult = base.ExecuteSaveCommand(parameter);
            if (saveResult)
            {
                if (this.Conciliation.Closed)
                {
                    this.ExecuteSendToReportCommand(null);
                }
                this.m_SupressDirtyNotification = true;
                base.ContainerManager.CloseContainer(true);
            }

            return saveResult;
        }

        protected override bool CanExecuteCancelCommand(object parameter)
        {
            return base.CanExecuteCancelCommand(parameter) && !this.IsModeConsultationOnly;
        }

        protected override bool CanExecuteDeleteCommand(object parameter)
        {
            // Beyond the base checks, deleting needs access granted by PermissionManager for the
            // given values in this Context. Unlike saving, it ignores the read-only flag.
            return base.CanExecuteDeleteCommand(parameter) && PermissionManager.Instance.HasAccess(-1321,
                                                                                                   4, this.Context);
        }

        protected override bool CanExecuteSaveAndCreateCommand(object parameter)
        {
            return base.CanExecuteSaveAndCreateCommand(parameter) && !this.IsModeConsultationOnly;
        }

        protected override bool CanExecuteSaveCommand(object parameter)
        {
            return base.CanExecuteSaveCommand(parameter) && !this.IsModeConsultationOnly;
        }


        #region Bindings
        /// <summary>
        /// Null when the model is not a GLConciliationModel.
        /// </summary>
        protected GLConciliationModel Conciliation
        {
            get { return this.Model as GLConciliationModel; }
        }

        private ICommand m_AddInterestCommand;
        public ICommand AddInterestCommand
        {
            get
            {
                if (m_AddInterestCommand == null)
                {
                    m_AddInterestCommand = new NamedRelayCommand(FinanceStrings.AddInterestIncomeTitle, ExecuteAddInterestCommand, CanExecuteAddInterestCommand);
                }
                return m_AddInterestCommand;
            }
        }
        private void ExecuteAddInterestCommand(object parameter)
        {
            // Stops before asking for an amount when the client interest system account isn't
            // valid in this Context.
            if (!BTGL.ValidSystemAccounts(this.Context, new[] { LedgerSystemAccountIds.ClientInterest }))
            {
                JCMsgBox.ShowError(FinanceStrings.IntegrationAccountConfigErr);
                return;
            }
            // Amount starts at 0 and is filled by the dialog. AddInterest runs only when the
            // dialog returns true, and a null result shows the not-saved error.
            decimal Amount = 0;
            if (JCAmountDialog.AskAmount(ref Amount, BUIStrings.ConciliationAddInterest, BUIStrings.EnterAmountInterestRevenu))
            {
                if (this.Conciliation.AddInterest(Amount) == null)
                {
                    JCMsgBox.ShowError(FinanceStrings.TransactionNotSavedErr);
                }
            }
        }

        private bool CanExecuteAddInterestCommand(object parameter)
        {
            // Interest and charges need an editable conciliation that has an end date.
            return !(IsModeConsultationOnly) && this.Conciliation.EndDate != null;
        }

        private ICommand m_AddChargeCommand;
        public ICommand AddChargeCommand
        {
            get
            {
                if (m_AddChargeCommand == null)
                {
                    m_AddChargeCommand = new NamedRelayCommand(FinanceStrings.AddChargesTitle, ExecuteAddChargeCommand, CanExecuteAddChargeCommand);
                }
                return m_AddChargeCommand;
            }
        }
        private void ExecuteAddChargeCommand(object parameter)
        {
            // Same flow as adding interest, except that it checks the bank charges system account
            // and calls AddCharge.
            if (!BTGL.ValidSystemAccounts(this.Context, new[] { LedgerSystemAccountIds.BankCharges }))
            {
                JCMsgBox.ShowError(FinanceStrings.IntegrationAccountConfigErr);
                return;
            }
            decimal Amount = 0;
            if (JCAmountDialog.AskAmount(ref Amount, FinanceStrings.AddChargesTitle, FinanceStrings.StatementChargesAmount))
            {
                if (this.Conciliation.AddCharge(Amount) == null)
                {
                    JCMsgBox.ShowError(FinanceStrings.TransactionNotSavedErr);
                }
            }
        }
        private bool CanExecuteAddChargeCommand(object parameter)
        {
            return !(IsModeConsultationOnly) && this.Conciliation.EndDate != null;
        }
        #endregion

        #region SendToReportCommand
        private ICommand m_SendToReportCommand;
        public ICommand SendToReportCommand
        {
            get
            {
                if (m_SendToReportCommand == null)
                {
                    m_SendToReportCommand = new NamedRelayCommand("", ExecuteSendToReportCommand, CanExecuteSendToReportCommand);
                }
                return m_SendToReportCommand;
            }
        }
        private void ExecuteSendToReportCommand(object parameter)
        {
            IReportBuilder reportBuilder = null;
            // Postings are synced before the report builder receives Conciliation.Data. Trust
            // conciliations get the trust report and all others the GL report.
            this.Conciliation.SyncPostingModel();

            if (this.Conciliation.IsTrust)
                reportBuilder = new TrustConciliationReport(this.Conciliation.Data as GLConciliation);
            else
                reportBuilder = new GLConciliationReport(this.Conciliation.Data as GLConciliation);

            JCBusinessReportingHelper.ShowReport(reportBuilder);
        }

        private bool CanExecuteSendToReportCommand(object parameter)
        {
            // A report needs both a start date and an end date on the conciliation.
            return this.Conciliation != null && this.Conciliation.StartDate != null && this.Conciliation.EndDate != null;
        }
        #endregion

        #region ApplyConciliedCommand
        private ICommand m_ApplyConciliedCommand;
        public ICommand ApplyConciliedCommand
        {
            get
            {
                if (m_ApplyConciliedCommand == null)
                {
                    m_ApplyConciliedCommand = new NamedRelayCommand("", ExecuteApplyConciliedCommand, CanExecuteApplyConciliedCommand);
                }
                return m_ApplyConciliedCommand;
            }
        }
        private void ExecuteApplyConciliedCommand(object parameter)
        {
            GLConciliationPostingCollectionItemModel post = parameter as GLConciliationPostingCollectionItemModel;
            if (post != null)
            {
                // The clicked row's IsChecked is copied to every other selected row, and the
                // selection is turned into a list before any row changes. For example, ticking one
                // row while three are selected ticks the other two as well.
                bool newValue = post.IsChecked;
                foreach (GLConciliationPostingCollectionItemModel item in this.PostingsCollectionView.SelectedItems.OfType<GLConciliationPostingCollectionItemModel>().Where(x => x != post).ToList())
                {
                    item.IsChecked = newValue;
                }
            }
        }

        private bool CanExecuteApplyConciliedCommand(object parameter)
        {
            return true;
        }
        #endregion

        #region CalculatorCommand

        private ICommand m_CalculatorCommand;
        public ICommand CalculatorCommand
        {
            get
            {
                if (m_CalculatorCommand == null)
                {
                    m_CalculatorCommand = new NamedRelayCommand("", ExecuteCalculatorCommand, CanExecuteCalculatorCommand);
                }
                return m_CalculatorCommand;
            }
        }
        private void ExecuteCalculatorCommand(object parameter)
        {
            // Opens the ledger calculator with a null first argument and ignores the result of its
            // ShowDialog.
            LedgerCalculatorView view = new LedgerCalculatorView(null, this.Context);
            view.ShowDialog();
        }

        private bool CanExecuteCalculatorCommand(object parameter)
        {
            return true;
        }
        #endregion

        #region CollapseTopSectionCommand
        private ICommand m_CollapseTopSectionCommand;
        public ICommand CollapseTopSectionCommand
        {
            get
            {
                if (m_CollapseTopSectionCommand == null)
                {
                    m_CollapseTopSectionCommand = new NamedRelayCommand("", ExecuteCollapseTopSectionCommand, CanExecuteCollapseTopSectionCommand);
                }
                return m_CollapseTopSectionCommand;
            }
        }
        private void ExecuteCollapseTopSectionCommand(object parameter)
        {
            // Toggling goes through the setter, so bindings get the change notification.
            this.TopSectionExpanded = !this.TopSectionExpanded;
        }

        private bool CanExecuteCollapseTopSectionCommand(object parameter)
        {
            return true;
        }
        #endregion

        #region RefreshCommand
        private ICommand m_RefreshCommand;
        public ICommand RefreshCommand
        {
            get
            {
                if (m_RefreshCommand == null)
                {
                    m_RefreshCommand = new NamedRelayCommand("", ExecuteRefreshCommand, CanExecuteRefreshCommand);
                }
                return m_RefreshCommand;
            }
        }
        private void ExecuteRefreshCommand(object parameter)
        {
            this.Conciliation.RefreshPostings(true);
        }

        private bool CanExecuteRefreshCommand(object parameter)
        {
            return true;
        }
        #endregion
    }
}
