/*
 * Edits a general ledger account in a modal window and adds permission checks, bank or credit card
 * actor lookup and report launching to the base business object editing. The permission token used
 * depends on whether the account is a trust account. Without the write right the view is
 * consultation-only, which disables save, cancel and save-and-create, while delete needs the
 * separate delete right. The window caption is bound to Title, which UpdateTitle recomputes after
 * a model is attached and after each save. The left toolbar holds a report button whose form
 * depends on the trust flag.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;

using OBVATO.Business.Model;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.BusinessTools;
using OBVATO.Core.DocGenerator.DataObjects;
using OBVATO.Core.UI;
using OBVATO.Reporting;
using OBVATO.Reporting.Builder;
using OBVATO.Reporting.BusinessTools;
using OBVATO.Utilities;
using OBVATO.Utilities.Helpers;

namespace OBVATO.Business.UI
{
    public class GLAccountEditView : BusinessObjectEditView, IJCToolbarMenu
    {
        /// <summary>
        /// Permission tokens passed to PermissionManager.HasAccess, the first for ordinary accounts
        /// and the second for trust accounts. WriteRight and DeleteRight are the right values
        /// checked against them.
        /// </summary>
        private const int FinanceAccountToken = -1319;
        private const int FinanceTrustAccountToken = -1330;
        private const int WriteRight = 2;
        private const int DeleteRight = 4;

        private ICommand m_SearchBankCommand;
        private ICommand m_ListBankCommand;
        private ObservableCollection<IJCExecutableItem> m_LeftToolbarItems;
        private ObservableCollection<IJCExecutableItem> m_RightToolbarItems;
        /// <summary>
        /// Cached cast of Model, filled on the first read of Account and cleared in DetachModel so
        /// that the next attached model is cast anew instead of the detached one being returned.
        /// </summary>
        private GLAccountModel m_Account;
        /// <summary>
        /// Built once in the constructor as "systemroles:" followed by the bank role id, and passed
        /// to every actor lookup in SetBank.
        /// </summary>
        private string m_SetBankSelectedFilter;
        private NamedRelayCommand m_DetailReportCommand;
        private NamedRelayCommand m_AnnualTrustReportCommand;
        private ObservableCollection<NamedRelayCommand> m_ReportCommands;

        public GLAccountEditView(GLAccountModel account, Context context = null, JCContainerManager containerManager = null)
            : base(account, context, containerManager)
        {
            m_SetBankSelectedFilter = String.Format("{0}:{1}" , "systemroles", OBVATO.Classes.ActorPropIds.Bank);
        }

        public bool ShowDialog()
        {
            JCEmptyWindow window = new JCEmptyWindow();
            window.JCIconPath = Singleton<JCCoreResource>.Instance.Dictionary["ComptabiliteIcon"] as Style;
            // The title is bound rather than copied, so the caption follows each later change of
            // Title, such as the one UpdateTitle makes after a save. This is why ShowModal below
            // gets a null title.
            Binding binding = new Binding();
            binding.Source = this;
            binding.Path = new PropertyPath("Title");
            binding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            BindingOperations.SetBinding(window, JCCoreWindow.TitleProperty, binding);
            ContainerManager.CanCloseParentWindow = true;
            return ContainerManager.ShowModal(window, null, (FrameworkElement)ControlView, this);
        }

        private void UpdateTitle()
        {
            // Picks one of four titles: new trust, new ordinary, or an existing trust or ordinary
            // format string filled with the account number. For example, an existing trust account
            // numbered 1020 gets ExistingGLAccountTrustTitle formatted with 1020.
            if (Account.IsNew)
            {
                Title = Account.IsTrustAccount ? BUIStrings.NewGLAccountTrustTitle : BUIStrings.NewGLAccountTitle;
            }
            else
            {
                Title = Account.IsTrustAccount ? String.Format(BUIStrings.ExistingGLAccountTrustTitle, Account.Number) :
                                                String.Format(BUIStrings.ExistingGLAccountTitle, Account.Number);
            }
        }

        public string AccountNumberHint
        {
            get
            {
                int minValue, maxValue;
                // Asks BTGL for the number range of the current category and shows it as "min -
                // max", so a range of 1000 to 1999 gives "1000 - 1999". OnDataPropertyChanged
                // re-raises it when Category changes.
                BTGL.GetNumberMinMaxForCategory(Account.Category, out minValue, out maxValue);
                return String.Format("{0} - {1}", minValue, maxValue);
            }
        }

        public bool IsModeConsultationOnly
        {
            get
            {
                // True when the user lacks the write right on the token for this kind of account.
                // The save, cancel and save-and-create checks below each negate it.
                return Account.IsTrustAccount ?
                    !Singleton<PermissionManager>.Instance.HasAccess(FinanceTrustAccountToken, WriteRight, Context) :
                    !Singleton<PermissionManager>.Instance.HasAccess(FinanceAccountToken, WriteRight, Context);
            }
        }

        protected override bool CanExecuteSaveCommand(object parameter)
        {
            return base.CanExecuteSaveCommand(parameter) && !IsModeConsultationOnly;
        }

        protected override bool CanExecuteCancelCommand(object parameter)
        {
            return base.CanExecuteCancelCommand(parameter) && !IsModeConsultationOnly;
        }

        protected override bool CanExecuteDeleteCommand(object parameter)
        {
            // Delete is checked against the trust token for trust accounts and the general finance
            // token otherwise, like the write checks.
            return base.CanExecuteDeleteCommand(parameter) && Singleton<PermissionManager>.Instance.HasAccess(Account.IsTrustAccount ? FinanceTrustAccountToken : FinanceAccountToken, DeleteRight, Context);
        }

        protected override bool CanExecuteSaveAndCreateCommand(object parameter)
        {
            return base.CanExecuteSaveAndCreateCommand(parameter) && !IsModeConsultationOnly;
        }

        protected override bool ExecuteSaveCommand(object parameter)
        {
            // The title is recomputed even when the save fails. After a successful save of a new
            // account, UpdateTitle can switch to the existing-account title with its number.
            bool result = base.ExecuteSaveCommand(parameter);
            UpdateTitle();
            return result;
        }

        protected override void AttachModel()
        {
            base.AttachModel();
            UpdateTitle();
            // A null property name raises PropertyChanged for all properties, so every binding
            // re-reads its value against the newly attached model.
            NotifyPropertyChanged(null);
        }

        protected override void DetachModel()
        {
            base.DetachModel();
            m_Account = null;
        }

        protected override FrameworkElement GetDefaultControl()
        {
            FrameworkElement content = new GLAccountEditControl();
            content.DataContext = this;
            return content;
        }

        public override void OnDataPropertyChanged(string propertyName)
        {
            // AccountNumberHint is derived from Category, so a category change must re-raise it
            // for the hint to update. Every other property name is ignored here.
            if (propertyName == "Category")
            {
                NotifyPropertyChanged("AccountNumberHint");
            }
        }

        public GLAccountModel Account
        {
            get
            {
                if (m_Account == null)
                {
                    m_Account = Model as GLAccountModel;
                }
                return m_Account;
            }
        }

        public ICommand SearchBankCommand
        {
            get
            {
                if (m_SearchBankCommand == null)
                {
                    // The search command clears the reference when the search string is empty.
                    // ListBankCommand passes removeRefOnEmpty as false, so it always runs the
                    // lookup instead.
                    m_SearchBankCommand = new RelayCommand(x => { SetBank(x as JCObjectDependancySelectionControl.CommandParameter); });
                }
                return m_SearchBankCommand;
            }
        }

        public ICommand ListBankCommand
        {
            get
            {
                if (m_ListBankCommand == null)
                {
                    m_ListBankCommand = new RelayCommand(x => { SetBank(x as JCObjectDependancySelectionControl.CommandParameter, false); });
                }
                return m_ListBankCommand;
            }
        }

        private void SetBank(JCObjectDependancySelectionControl.CommandParameter param, bool removeRefOnEmpty = true)
        {
            string sName = param.SearchString;
            // With removeRefOnEmpty true and a null or empty search string, the reference is reset
            // to 0. In every other case the lookup runs, even on an empty string coming from the
            // list command. For example, a search for "" on a Bank account sets BankActorId to 0.
            if (!string.IsNullOrEmpty(sName) || !removeRefOnEmpty)
            {
                Actor actor = ActorHelper.LookForSimilarActor(Context, sName, ActorType.Moral, m_SetBankSelectedFilter, true);
                // A failed lookup leaves the current reference as it is. A found actor id goes to
                // BankActorId or CreditCardActorId according to SubCategory, and accounts of any
                // other subcategory are left unchanged.
                if (actor != null)
                {
                    if (Account.SubCategory == GLAccountSubCategory.Bank)
                        Account.BankActorId = actor.Id;
                    else if (Account.SubCategory == GLAccountSubCategory.CreditCard)
                        Account.CreditCardActorId = actor.Id;
                }
            }
            else
            {
                if (Account.SubCategory == GLAccountSubCategory.Bank)
                    Account.BankActorId = 0;
                else if (Account.SubCategory == GLAccountSubCategory.CreditCard)
                    Account.CreditCardActorId = 0;
            }
        }

        public ObservableCollection<IJCExecutableItem> LeftToolbarItems
        {
            get
            {
                if (m_LeftToolbarItems == null)
                {
                    m_LeftToolbarItems = new ObservableCollection<IJCExecutableItem>();
                    // The collection is built once on first read, so the report button reflects
                    // IsTrustAccount at that moment. It is not rebuilt if the flag changes later.
                    m_LeftToolbarItems.Add(GetReportsCommandModel());
                }
                return m_LeftToolbarItems;
            }
        }

        public ObservableCollection<IJCExecutableItem> RightToolbarItems
        {
            get
            {
                if (m_RightToolbarItems == null)
                {
                    m_RightToolbarItems = new ObservableCollection<IJCExecutableItem>();
                    m_RightToolbarItems.Add(GetSaveToolbarItemModel());
                    m_RightToolbarItems.Add(GetDeleteToolbarItemModel());
                }
                return m_RightToolbarItems;
            }
        }

        #region Reports

        public NamedRelayCommand DetailReportCommand
        {
            get
            {
                if (m_DetailReportCommand == null)
                {
                    // Both report commands share CanExecuteSendToReportCommand, so neither can run
                    // while the model is missing or has unsaved changes.
                    m_DetailReportCommand = new NamedRelayCommand(BUIStrings.AccountDetailedListReportLink,
                                                                   ShowAccountListDetailedReport, CanExecuteSendToReportCommand);
                }
                return m_DetailReportCommand;
            }
        }

        protected virtual void ShowAccountListDetailedReport(object parameter)
        {
            // The report covers only the current account id. The parameter dialog opens with its
            // start date preset to the start of the current fiscal year. Cancelling the dialog
            // returns without a report; otherwise the chosen start and end dates are applied
            // before the report is shown.
            GLAccountDetailsReport report = new GLAccountDetailsReport(Context, new[] { Model.Id });
            ReportParamsModel reportParamModel = new ReportParamsModel(Context, BTBuilder.CreateReportParams(Context, ReportBuilderParams.DateRange, report.GetReportSystemId()), true);
            DateRange fiscalYear = BTGL.CurrentFiscalYear(Context);
            reportParamModel.StartDate = fiscalYear.Start;
            ReportParamsView reportParamView = new ReportParamsView(reportParamModel);
            if (!reportParamView.ShowDialog())
                return;

            report.SetDatesParams(reportParamModel.StartDate, reportParamModel.EndDate);
            JCBusinessReportingHelper.ShowReport(report);
        }

        public NamedRelayCommand AnnualTrustReportCommand
        {
            get
            {
                if (m_AnnualTrustReportCommand == null)
                {
                    m_AnnualTrustReportCommand = new NamedRelayCommand(BUIStrings.AnnualTrustReportTitle,
                                                                   ShowAnnualTrustReport, CanExecuteSendToReportCommand);
                }
                return m_AnnualTrustReportCommand;
            }
        }

        protected virtual void ShowAnnualTrustReport(object parameter)
        {
            // Unlike the detailed report, no start date is preset here, so the dialog opens with
            // whatever the created report parameters carry. Cancelling it likewise shows nothing.
            TrustAnnualAccountingReport report = new TrustAnnualAccountingReport(Context, Model.Id);
            ReportParamsModel reportParamModel = new ReportParamsModel(Context, BTBuilder.CreateReportParams(Context, ReportBuilderParams.DateRange, report.GetReportSystemId()), true);

            ReportParamsView reportParamView = new ReportParamsView(reportParamModel);
            if (!reportParamView.ShowDialog())
                return;

            report.SetDatesParams(reportParamModel.StartDate, reportParamModel.EndDate);
            JCBusinessReportingHelper.ShowReport(report);
        }

        protected virtual bool CanExecuteSendToReportCommand(object parameter)
        {
            // Requires an existing model whose IsDirty flag is false; a null model disables both
            // reports.
            return Model != null && !Model.IsDirty;
        }

        public ObservableCollection<NamedRelayCommand> ReportCommands
        {
            get
            {
                if (m_ReportCommands == null)
                {
                    // Lazily filled with the detailed and annual trust commands, which form the
                    // list behind the trust account dropdown. The setter replaces the list only
                    // when it differs and then notifies bindings.
                    m_ReportCommands = new ObservableCollection<NamedRelayCommand>();
                    m_ReportCommands.Add(DetailReportCommand);
                    m_ReportCommands.Add(AnnualTrustReportCommand);
                }
                return m_ReportCommands;
            }
            set
            {
                if (m_ReportCommands != value)
                {
                    m_ReportCommands = value;
                    NotifyPropertyChanged("ReportCommands");
                }
            }
        }


        private JCStandardToolbarItemModel GetReportsCommandModel()
        {
            // Trust accounts get a dropdown whose main button runs the detailed report and whose
            // list shows ReportCommands, both bound through this view as DataContext. Other
            // accounts get a plain print preview button bound directly to DetailReportCommand and
            // labelled with its name.
            if (Account.IsTrustAccount)
            {
                JCDropDownButton btnReports = new JCDropDownButton();
                Binding btnCommandBinding = new Binding("DetailReportCommand");
                btnReports.SetBinding(JCDropDownButton.CommandProperty, btnCommandBinding);

                Binding childCommandBinding = new Binding("ReportCommands");
                btnReports.SetBinding(JCDropDownButton.CommandListProperty, childCommandBinding);

                btnReports.SetValue(FrameworkElement.ToolTipProperty, BUIStrings.ReportMenuTitle);
                btnReports.SetResourceReference(JCDropDownButton.ButtonStyleProperty, "PrintPreviewButton");
                btnReports.SetResourceReference(JCDropDownButton.DropButtonStyleProperty, "DropDownButton");
                btnReports.SetValue(System.Windows.Controls.Control.BorderThicknessProperty, new Thickness(0));
                btnReports.DataContext = this;
                return new JCStandardToolbarItemModel(btnReports, null);
            }
            else
            {
                return new JCStandardToolbarItemModel(JCCoreControl.ResourceDictionary["PrintPreviewButton"] as Style, DetailReportCommand, DetailReportCommand.Name);
            }
        }

        #endregion

    }
}
