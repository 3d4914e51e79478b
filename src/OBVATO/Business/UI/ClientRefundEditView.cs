/*
 * Edits a client refund subledger transaction in a modal dialog and, after a successful save, can
 * go on to produce a check and a receipt. ShowDialog refuses a new refund when the refund system
 * accounts are not valid. Both GL account commands go through SetGLAccount, which looks up an
 * account similar to the entered text. The check path saves the refund and, if the check has no
 * number yet, opens CheckEditView and reloads the model. It then prints through CheckPrintReport,
 * using the selected bank account's template when one is defined. The receipt path either edits
 * the receipt or only shows its report.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.MetaData;
using OBVATO.Core.UI;
using OBVATO.Core.Utils;
using OBVATO.Business.Model;
using OBVATO.Core.DocGenerator.DataObjects;
using OBVATO.Reporting.Builder;
using OBVATO.Reporting.UI;
using OBVATO.Utilities;
using System.Windows;
using System.Windows.Input;

namespace OBVATO.Business.UI
{
    public class ClientRefundEditView : SubledgerTransactionEditView
    {
        /// <summary>
        /// Each command is created on its first get and cached in its field, so later gets return
        /// the same instance.
        /// </summary>
        private ICommand m_SearchGLAccountCommand;
        private ICommand m_ListGLAccountCommand;
        private ICommand m_ReceiptCommand;
        private ICommand m_CheckCommand;

        /// <summary>
        /// Constructor
        /// </summary>
        public ClientRefundEditView(ClientRefundModel clientRefund, Matter[] matters, bool matterIsReadOnly, Context context = null, JCContainerManager containerManager = null)
            : base(clientRefund, matters, matterIsReadOnly, context, containerManager)
        {
            ModelUniqueTag = "ClientRefundEditView";
        }

        /// <summary>
        /// ShowDialog.
        /// </summary>
        public bool ShowDialog()
        {
            // Only new refunds are checked, so an existing refund still opens when the refund
            // system accounts are invalid.
            if (Model.IsNew && !OBVATO.Core.BusinessTools.Ledger.BTSubLedgerTransaction.ValidSystemAccounts(Context, SubLedgerTransactionType.Refund))
            {
                JCMsgBox.ShowError(ModelStrings.ErrNeedConfigSystemAccount);
                return false;
            }

            Title = FinanceStrings.ClientRefTitle;

            JCEmptyWindow window = new JCEmptyWindow()
            {
                JCIconPath = Singleton<JCCoreResource>.Instance.Dictionary["EditIcon"] as global::System.Windows.Style,
                Width = 800,
                Height = 600
            };

            ContainerManager.CanCloseParentWindow = true;

            // ShowModal's result is the dialog result, and false means the user did not accept.
            if (ContainerManager.ShowModal(window, Title, ControlView, this))
            {
                return true;
            }

            return false;
        }

        protected override FrameworkElement GetDefaultControl()
        {
            FrameworkElement control = new ClientRefundEditControl();
            // Bound to the view itself, so the control reaches ClientRefund and the GL, receipt
            // and check commands.
            control.DataContext = this;
            return control;
        }

        protected override void CreateNewData()
        {
            // ClientRefund.MatterRef is read before Model is replaced, so the fresh refund keeps
            // the current matter, with its type fixed to Refund.
            ClientTransaction trans = new ClientTransaction(Context);

            trans.MatterRef = ClientRefund.MatterRef;

            trans.TransType = SubLedgerTransactionType.Refund;

            Model = new ClientRefundModel(trans);
        }

        protected override bool ExecuteSaveCommand(object parameter)
        {
            // Both choices are read before the base save runs, and each requires both its Can flag
            // and the user's choice.
            bool produceCheck = ClientRefund.CanProduceCheckOnSave && ClientRefund.ProduceCheckOnSave;
            bool produceReceipt = ClientRefund.CanProduceReceiptOnSave && ClientRefund.ProduceReceiptOnSave;

            bool success = base.ExecuteSaveCommand(parameter);

            // Produce check and receipt
            if (success && produceCheck) { ExecuteCheckCommand(null); }
            // The check step above runs before the receipt step, and both are skipped when the
            // save fails.
            if (success && produceReceipt) { ExecuteReceiptCommand(null); }

            return success;
        }

        public override void OnDataPropertyChanged(string propertyName)
        {
            base.OnDataPropertyChanged(propertyName);
        }

        protected override void AttachModel()
        {
            base.AttachModel();
        }

        /// <summary>Gets the model as a ClientRefundModel</summary>
        /// <returns>The model as a ClientRefundModel</returns>
        public ClientRefundModel ClientRefund
            => Model as ClientRefundModel;

        /// <summary>
        /// Search command
        /// </summary>
        public ICommand SearchGLAccountCommand
        {
            get
            {
                if (m_SearchGLAccountCommand == null)
                {
                    // Search passes removeRefOnEmpty as true, so an empty search string clears the
                    // account name.
                    m_SearchGLAccountCommand = new RelayCommand(x =>
                    {
                        JCObjectDependancySelectionControl.CommandParameter parameter = x as JCObjectDependancySelectionControl.CommandParameter;

                        SetGLAccount(parameter);
                    });
                }

                return m_SearchGLAccountCommand;
            }
        }

        /// <summary>
        /// List command
        /// </summary>
        public ICommand ListGLAccountCommand
        {
            get
            {
                if (m_ListGLAccountCommand == null)
                {
                    // List passes removeRefOnEmpty as false, so even empty text goes to the lookup
                    // instead of clearing the account.
                    m_ListGLAccountCommand = new RelayCommand(x =>
                    {
                        JCObjectDependancySelectionControl.CommandParameter parameter = x as JCObjectDependancySelectionControl.CommandParameter;

                        SetGLAccount(parameter, removeRefOnEmpty: false);
                    });
                }

                return m_ListGLAccountCommand;
            }
        }

        /// <summary>
        /// Search and set GL Account
        /// </summary>
        public void SetGLAccount(JCObjectDependancySelectionControl.CommandParameter param, bool removeRefOnEmpty = true)
        {
            string compteBanqueNo = param.SearchString;
            //If dropped the same thing so no research
            if (!string.IsNullOrEmpty(compteBanqueNo) && compteBanqueNo == ClientRefund.GLAccountName)
            {
                return;
            }

            // The lookup runs for non-empty text, or for empty text when clearing is off. When no
            // similar account is found, the current name stays as it is.
            if (!string.IsNullOrEmpty(compteBanqueNo) || !removeRefOnEmpty)
            {
                GLAccount compteRetenu = LedgerHelper.LookForSimilarGLAccountNumber(Context, compteBanqueNo, null, null);
                if (compteRetenu != null)
                {
                    ClientRefund.GLAccountName = compteRetenu.Number;
                }
            }
            else
            {
                // Reached only for empty text with removeRefOnEmpty true.
                ClientRefund.GLAccountName = string.Empty;
            }
        }

        public ICommand ReceiptCommand
        {
            get
            {
                if (m_ReceiptCommand == null)
                {
                    // Whether the command is enabled comes from CanExecuteReceiptCommand.
                    m_ReceiptCommand = new NamedRelayCommand("Imprimer le reçu", ExecuteReceiptCommand, CanExecuteReceiptCommand);
                }

                return m_ReceiptCommand;
            }
        }

        private void ExecuteReceiptCommand(object parameter)
        {
            // An editable receipt opens its dialog, where saving also shows the report; otherwise
            // only the report is shown. Model.Load runs in both cases so the refund reflects what
            // the receipt work changed.
            ReceiptModel receipt = ClientRefund.GetReceipt();
            ReceiptEditView edit = new ReceiptEditView(receipt, Context);
            if (receipt.CanEdit) { edit.ShowDialog(); }
            else { edit.ShowReport(); }
            Model.Load();
        }

        private bool CanExecuteReceiptCommand(object parameter)
        {
            // Available only for a saved refund with no unsaved edits.
            return !Model.IsNew && !Model.IsDirty;
        }

        public ICommand CheckCommand
        {
            get
            {
                if (m_CheckCommand == null)
                {
                    m_CheckCommand = new NamedRelayCommand("", ExecuteCheckCommand, CanExecuteCheckCommand);
                }

                return m_CheckCommand;
            }
        }

        private void ExecuteCheckCommand(object parameter)
        {
            // The command does nothing when the refund has no check info.
            CheckInfo checkInfo = ClientRefund.GetCheck();

            if (checkInfo != null)
            {
                //Must be saved to get the Id for the report
                ClientRefund.Save();

                // With no number yet, the user goes through CheckEditView first, and cancelling
                // there ends the command with nothing printed. With a number already set, printing
                // goes straight ahead.
                if (string.IsNullOrEmpty(checkInfo.Number))
                {
                    SubLedgerTransaction trans = ClientRefund.GetTransaction();

                    // The check model takes the CheckInfo metadata read from the transaction
                    // itself, not the checkInfo object fetched above.
                    CheckModel check = new CheckModel(trans, trans.MetaDataCollection.GetMetaData<CheckInfo>(), Context);

                    CheckEditView edit = new CheckEditView(check);

                    if (!edit.ShowDialog())
                    {
                        return;
                    }

                    Model.Load();   //Load to get modified values from the check info editor.

                    //No printing then quit
                    if (!check.PrintChecked)
                    {
                        // Returns when printing was left unchecked in the check editor.
                        return;
                    }
                }

                CheckPrintReport reportBld = new CheckPrintReport(Context, ClientRefund.Id);

                // The template comes from the selected bank's GL account. A missing account,
                // template or definition, or a ReportTemplateId that is not positive, leaves the
                // report builder on its defaults.
                GLAccount account = Singleton<GLAccountCreator>.Instance.Create(ClientRefund.SelectedBank, Context);

                if (account != null && account.CheckPrintTemplate != null && account.CheckPrintTemplate.Definition != null)
                {
                    CheckPrintModelDef definition = account.CheckPrintTemplate.Definition as CheckPrintModelDef;
                    if (definition != null && definition.ReportTemplateId > 0)
                    {
                        reportBld.CheckPrintModelDef = definition;
                        ReportTemplate template = Singleton<ReportTemplateCreator>.Instance.Create(definition.ReportTemplateId, Context);
                        if (template != null)
                        {
                            // The path joins the server report-model folder and the template file
                            // name with a backslash.
                            reportBld.TemplateFileName = JCPathHelper.GetJcSrvPathFromContext(Context, JCPathHelper.c_ReportModele) + @"\" + template.Filename;
                        }
                    }
                }
                JCReportingHelper.Show(reportBld, null);
            }
        }

        private bool CanExecuteCheckCommand(object parameter)
        {
            // Enabled for a new refund, or for a saved one with no unsaved edits.
            return Model.IsNew || !Model.IsDirty;
        }
    }
}
