/*
 * Finance menu page that shows a financial summary and lets the user refresh it, switch it to a
 * today-based balance and start a new accounting transaction. The summary is created when the
 * default control is built; until then Summary is null and the commands that need it are disabled.
 * The constructor subscribes to DataObjectNotifier so that newly created sub-ledger transactions
 * refresh the amount, and OnWindowClosing unsubscribes. A toolbar toggle and BalanceTodayCommand
 * both drive the same SummaryToday flag on the summary.
 */
using OBVATO.Business.Model;
using OBVATO.Business.UI.Control;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.UI;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace OBVATO.Business.UI
{
    public class JCFinanceMenuModel : JCStandardMenuView
    {
        private FinancialSummaryModel m_Summary;
        private JCFamiliesTransactionsModel m_Families;

        public JCFinanceMenuModel(Context context, ContainerModel container)
            : base("Finance", new JCIcon("DollarIcon"), context, container)
        {
            // This registration is undone in OnWindowClosing, so the two calls must stay paired.
            DataObjectNotifier.AddHandler(DataObjectNotifier_Changed);
            // The button is built here, before any Summary exists; its binding resolves once
            // GetDefaultControl sets Summary and raises PropertyChanged.
            LeftToolbarItems.Add(new JCStandardToolbarItemModel(GetBalanceTodayCommandButton(), null));
        }

        protected override FrameworkElement GetDefaultControl()
        {
            // Each call makes a fresh summary, and the refresh that follows runs only for users
            // with Modify access to the summary's permission.
            Summary = new FinancialSummaryModel(Context);
            UpdateSummary();
            FrameworkElement view = new FinanceMenuControl();
            view.DataContext = this;
            return view;
        }

        protected override void OnWindowClosing(object sender, CancelEventArgs e)
        {
            DataObjectNotifier.RemoveHandler(DataObjectNotifier_Changed);
            base.OnWindowClosing(sender, e);
        }

        public FinancialSummaryModel Summary
        {
            get { return m_Summary; }
            set
            {
                if (m_Summary != value)
                {
                    m_Summary = value;
                    NotifyPropertyChanged(nameof(Summary));
                }
            }
        }

        /// <summary>
        /// Created on first read with whatever Summary is current then; setting Summary later does
        /// not rebuild it.
        /// </summary>
        public JCFamiliesTransactionsModel Families
        {
            get
            {
                if (m_Families == null)
                {
                    m_Families = new JCFamiliesTransactionsModel(Context, Summary, null);
                }
                return m_Families;
            }
        }

        /// <summary>
        /// Refreshes the amount only when a summary exists and the user has Modify access to its
        /// PermissionId; otherwise it silently does nothing.
        /// </summary>
        private void UpdateSummary()
        {
            if(Summary != null && OBVATO.Utilities.Singleton<PermissionManager>.Instance.HasAccess(Summary.PermissionId, BTFeaturePermission.Actions.Modify, Context))
            {
                Summary.UpdateAmount();
            }
        }

        #region Notifier

        private void DataObjectNotifier_Changed(object sender, DataObjectChangedEventArgs e)
        {
            // Only newly created IndexedSubLedgerTransaction objects trigger a refresh; changes to
            // existing ones and all other data types are ignored.
            if ((e.Data is IndexedSubLedgerTransaction) && e.IsNew)
            {
                UpdateSummary();
            }
        }

        #endregion

        #region Add

        private RelayCommand m_AddItemCommand;

        public ICommand AddItemCommand
        {
            get
            {
                if (m_AddItemCommand == null)
                {
                    m_AddItemCommand = new NamedRelayCommand(UIStrings.AddItemCommand,
                        (x) => { ExecuteAddItem(x); }, (x) => { return CanExecuteAddItem(x); });
                }
                return m_AddItemCommand;
            }
        }
        /// <summary>
        /// Always starts an accounting transaction with a null first argument, and runs the menu's
        /// command at once with a null parameter.
        /// </summary>
        protected void ExecuteAddItem(object parameter)
        {
            FinanceTransactionMainType type = FinanceTransactionMainType.Accounting;
                                    
            var menu = new JCCreateFinanceTransactionMenu(null, type, Context);
            menu.DoCommand.Execute(null);
        }

        /// <summary>
        /// Always true here; because it is virtual, derived menus can disable the add button.
        /// </summary>
        protected virtual bool CanExecuteAddItem(object parameter)
        {
            return true;
        }

        #endregion

        #region update Finance Amount

        private ICommand m_UpdateFinanceAmountCommand;

        public ICommand UpdateFinanceAmountCommand
        {
            get
            {
                if (m_UpdateFinanceAmountCommand == null)
                {
                    m_UpdateFinanceAmountCommand = new NamedRelayCommand("",
                        ExecuteUpdateFinanceAmountCommand, CanExecuteUpdateFinanceAmountCommand);
                }
                return m_UpdateFinanceAmountCommand;
            }
        }
        /// <summary>
        /// Permission is checked only in CanExecuteUpdateFinanceAmountCommand, which repeats the
        /// UpdateSummary test.
        /// </summary>
        private void ExecuteUpdateFinanceAmountCommand(object parameter)
        {
            if (Summary != null)
            {
                Summary.UpdateAmount();
            }
        }

        private bool CanExecuteUpdateFinanceAmountCommand(object parameter)
        {
            return Summary != null && OBVATO.Utilities.Singleton<PermissionManager>.Instance.HasAccess(Summary.PermissionId, BTFeaturePermission.Actions.Modify, Context);
        }

        #endregion

        #region Balance Today

        private ICommand m_BalanceTodayCommand;

        public ICommand BalanceTodayCommand
        {
            get
            {
                if (m_BalanceTodayCommand == null)
                {
                    m_BalanceTodayCommand = new NamedRelayCommand(@"En date du jour",
                        ExecuteBalanceTodayCommand, CanExecuteBalanceTodayCommand);
                }
                return m_BalanceTodayCommand;
            }
        }

        /// <summary>
        /// Flips the same SummaryToday flag that the toolbar toggle is bound to.
        /// </summary>
        private void ExecuteBalanceTodayCommand(object parameter)
        {
            if (Summary != null)
            {
                Summary.SummaryToday = !Summary.SummaryToday;
            }
        }

        private bool CanExecuteBalanceTodayCommand(object parameter)
        {
            return Summary != null ;
        }

        #endregion

        #region ToolBar

        private FrameworkElement GetBalanceTodayCommandButton()
        {
            ToggleButton button = new ToggleButton();                       
            // TwoWay with the PropertyChanged trigger writes the toggle's checked state straight
            // back to Summary.SummaryToday on each click.
            Binding binding = new Binding(nameof(Summary) + "." + nameof(Summary.SummaryToday))
            { Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged };
            button.SetBinding(ToggleButton.IsCheckedProperty, binding);

            // The as cast yields null when the dictionary entry is not a Style.
            button.SetValue(FrameworkElement.StyleProperty, OBVATO.Utilities.Singleton<JCCoreResource>.Instance.Dictionary["BalanceTodayToggleButton"] as Style);
            button.SetValue(System.Windows.Controls.Control.BackgroundProperty, Brushes.Transparent);
            button.DataContext = this;
            return button;
        }

        #endregion
    }
}
