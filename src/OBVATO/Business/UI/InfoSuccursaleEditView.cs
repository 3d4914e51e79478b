/*
 * Edits one InfoSuccursaleModel in a modal window. It also holds a nested credit limit editor, a
 * currency list limited to two ISO codes, and lookup commands that turn typed text into an invoice
 * template id or a GL account id on a system account. Read-only mode comes from the
 * PermissionManager check in IsModeConsultationOnly, which is re-evaluated on every read, but the
 * credit limit editor copies it only once, in the constructor. Currencies, commands, the CSR
 * handler, the toolbar lists and the logo image are built on first get and cached. An uploaded
 * logo is stored as two files in the report model folder, named after the record Id, and
 * LogoSource reads back the invoice copy.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using OBVATO.Business.Model;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.UI;
using OBVATO.Core.UI.Behaviors;
using OBVATO.Core.Utils;
using OBVATO.Licensing;
using OBVATO.Utilities;
using Microsoft.Win32;

namespace OBVATO.Business.UI
{
    public class InfoSuccursaleEditView : BusinessObjectEditView, IJCToolbarMenu
    {
        /// <summary>
        /// Loaded once on first access and kept for the life of this view.
        /// </summary>
        private CurrencyCollection m_Currencies;

        private ICSRHandler m_CSRHandler;

        private ObservableCollection<IJCExecutableItem> m_LeftToolbarItems;
        private ObservableCollection<IJCExecutableItem> m_RightToolbarItems;

        private ICommand m_EditActorCommand;
        private ICommand m_UploadLogoCommand;
        private ImageSource m_LogoSource;

        private ICommand m_SearchInvoiceTemplateCommand;
        private ICommand m_ListInvoiceTemplateCommand;
        private ICommand m_ListGLAccountCommand;
        private ICommand m_SearchGLAccountCommand;
        private CreditLimitInfoEditView m_CreditLimitInfoEditView;

        public InfoSuccursaleEditView(InfoSuccursaleModel infoSuccursale, Context context, JCContainerManager containerManager = null)
            : base(infoSuccursale, context, containerManager)
        {
            ModelUniqueTag = "InfoSuccursaleEditView";
            // The editor's IsReadOnly is a snapshot of the permission at construction; a later
            // permission change does not reach it.
            m_CreditLimitInfoEditView = new CreditLimitInfoEditView(infoSuccursale.CreditLimitInfo, Context);
            m_CreditLimitInfoEditView.ShowUseCreditCheckbox = false;
            m_CreditLimitInfoEditView.IsReadOnly = IsModeConsultationOnly;
        }

        public CurrencyCollection Currencies
        {
            get
            {
                if (m_Currencies == null)
                {
                    m_Currencies = new CurrencyCollection(Context);
                    // Only rows whose IsoCode is CAD or USD are loaded, using an IN criterion.
                    m_Currencies.Load(new Criterion(BusinessEntity.Currency, CurrencyAttributes.IsoCode, new[] { "CAD", "USD" }, Criterion.Operators.OP_IN));
                }
                return m_Currencies;
            }
        }
        public ICommand SearchInvoiceTemplateCommand
        {
            get
            {
                if (m_SearchInvoiceTemplateCommand == null)
                {
                    // The search variant passes true, so clearing the text clears the template;
                    // the list variant below passes false and runs the lookup even on empty text.
                    m_SearchInvoiceTemplateCommand = new RelayCommand(x => SetInvoiceTemplate(x as JCObjectDependancySelectionControl.CommandParameter, true));
                }
                return m_SearchInvoiceTemplateCommand;
            }
        }

        public ICommand ListInvoiceTemplateCommand
        {
            get
            {
                if (m_ListInvoiceTemplateCommand == null)
                {
                    m_ListInvoiceTemplateCommand = new RelayCommand(x => SetInvoiceTemplate(x as JCObjectDependancySelectionControl.CommandParameter, false));
                }
                return m_ListInvoiceTemplateCommand;
            }
        }

        public ICommand SearchGLAccountCommand
        {
            get
            {
                if (m_SearchGLAccountCommand == null)
                {
                    // Same true/false split as the invoice template commands, here applied to the
                    // system account carried in the command parameter.
                    m_SearchGLAccountCommand = new RelayCommand(x => SetGLAccountInSytemAccount(x as JCObjectDependancySelectionControl.CommandParameter, true));
                }
                return m_SearchGLAccountCommand;
            }
        }

        public ICommand ListGLAccountCommand
        {
            get
            {
                if (m_ListGLAccountCommand == null)
                {
                    m_ListGLAccountCommand = new RelayCommand(x => SetGLAccountInSytemAccount(x as JCObjectDependancySelectionControl.CommandParameter, false));
                }
                return m_ListGLAccountCommand;
            }
        }

        public bool IsModeConsultationOnly
        {
            get
            {
                // Not cached: each read queries the permission manager again, so bindings and
                // CanExecute see the current access.
                return !Singleton<PermissionManager>.Instance.HasAccess(-206, 2, Context);
            }
        }

        public CreditLimitInfoEditView CreditLimitInfoEditView
        {
            get { return m_CreditLimitInfoEditView; }
        }

        public ICSRHandler CSRHandler
        {
            get
            {
                if (m_CSRHandler == null)
                {
                    // A default handler is created on first get when none was assigned; the setter
                    // raises a change notification only when the reference actually changes.
                    m_CSRHandler = new ValriRio.CSRHandler(Context);
                }
                return m_CSRHandler;
            }
            set
            {
                if (m_CSRHandler != value)
                {
                    m_CSRHandler = value;
                    NotifyPropertyChanged("CSRHandler");
                }
            }
        }

        /// <summary>
        /// Call this function to display the BusinessObjectEditView in show dialog modal windows
        /// </summary>
        public bool ShowDialog()
        {
            // New records get the generic title; existing ones show their Identifiant in the
            // title.
            if (Model.IsNew)
            {
                Title = BUIStrings.InfoSuccursaleNewModalTitle;
            }
            else
            {
                Title = string.Format(BUIStrings.InfoSuccursaleEditModalTitle, InfoSuccursale.Identifiant);
            }
            ContainerManager.CanCloseParentWindow = true;

            JCEmptyWindow emptyWindow = new JCEmptyWindow();
            emptyWindow.MinWidth = 400;
            emptyWindow.MinHeight = 400;
            emptyWindow.Width = 600;
            emptyWindow.Height = 400;

            // Returns the result of ShowModal; the collection view calls this without checking the
            // result.
            return ContainerManager.ShowModal(emptyWindow, Title, ControlView, this);
        }

        protected override FrameworkElement GetDefaultControl()
        {
            FrameworkElement fe = new InfoSuccursaleEditControl();
            fe.DataContext = this;
            return fe;
        }

        protected InfoSuccursaleModel InfoSuccursale
        {
            get { return Model as InfoSuccursaleModel; }
        }

        protected override void AttachModel()
        {
            base.AttachModel();
            // Passing null tells listeners that every property may have changed, so all bindings
            // re-read after a model is attached.
            NotifyPropertyChanged(null);
        }

        protected override bool CanExecuteDeleteCommand(object parameter)
        {
            // Delete is enabled only when the base condition, the licensing check and the
            // permission check all pass.
            return base.CanExecuteDeleteCommand(parameter) && LicensingRights.IsAllowed("JEMBU", false, Context).Successful && Singleton<PermissionManager>.Instance.HasAccess(-206, 4, Context);
        }

        /// <summary>
        /// Function called for setting the invoice template of the branch office.
        /// The param parameter is a JCObjectDependancySelectionControl.CommandParameter
        /// </summary>
        /// <param name="param">The parameter of the command. It must be a JCObjectDependancySelectionControl.CommandParameter</param>
        /// <param name="removeRefOnEmpty">True if the reference must be removed if the search string is empty</param>
        private void SetInvoiceTemplate(JCObjectDependancySelectionControl.CommandParameter param, bool removeRefOnEmpty = true)
        {
            string number = param.SearchString;
            // Example: empty text with removeRefOnEmpty true clears InvoiceTemplateId; the same
            // empty text with false still calls the lookup.
            if (!string.IsNullOrEmpty(number) || !removeRefOnEmpty)
            {
                FinancialTemplate financialTemplate = LedgerHelper.LookForSimilarTemplateName(Context, FinancialTemplateType.Invoice, number, true);
                // When no template matches, the previous id is left unchanged.
                if (financialTemplate != null)
                {                   
                    InfoSuccursale.InvoiceTemplateId = financialTemplate.Id;
                }
            }
            else
            {
                // Remove the reference object
                InfoSuccursale.InvoiceTemplateId = null;
            }
        }

        /// <summary>
        /// Sets the GL account for the GL Account id
        /// </summary>
        /// <param name="param">The param.</param>
        /// <param name="removeRefOnEmpty">if set to <c>true</c> [remove reference on empty].</param>
        private void SetGLAccountInSytemAccount(JCObjectDependancySelectionControl.CommandParameter param, bool removeRefOnEmpty = true)
        {
            // Get data
            string number = param.SearchString;
            // The target system account travels in the command's Data; without it the method
            // changes nothing.
            SystemAccount sysAccount = param.Data as SystemAccount;

            if (sysAccount == null)
                return;

            if (!string.IsNullOrEmpty(number) || !removeRefOnEmpty)
            {
                // If this is the same ref, do nothing
                if (sysAccount.AccountRef != null &&
                    number == sysAccount.AccountRef.Number)
                {
                    // Text equal to the current account number means nothing changed, so the
                    // lookup is skipped.
                    return;
                }
                // Get the GLAccountCategory from the SystemId
                GLAccountCategory category = BTInfoBureau.GetGLAccountCategoryFromClassId(sysAccount.SystemId);

                // The lookup is limited to the one GL account category derived from the system
                // account's SystemId.
                GLAccount acc = LedgerHelper.LookForSimilarGLAccountNumber(Context, number, new[] { category }, null, true, true);                
                if (acc != null)
                {
                    // Set the new id
                    sysAccount.AccountId = acc.Id;
                }
            }
            else
            {
                // Remove the reference object
                sysAccount.AccountId = null;
            }

        }

        #region IJCToolbarMenu

        public ObservableCollection<IJCExecutableItem> LeftToolbarItems
        {
            get
            {
                if (m_LeftToolbarItems == null)
                {
                    m_LeftToolbarItems = new ObservableCollection<IJCExecutableItem>();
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
                    // Save and delete are added once, on first access; the left toolbar stays
                    // empty.
                    m_RightToolbarItems.Add(GetSaveToolbarItemModel());
                    m_RightToolbarItems.Add(GetDeleteToolbarItemModel());
                }

                return m_RightToolbarItems;
            }
        }
        #endregion

        public ICommand EditActorCommand
        {
            get
            {
                if (m_EditActorCommand == null)
                {
                    m_EditActorCommand = new RelayCommand(x => ExecuteEditActorCommand());
                }
                return m_EditActorCommand;
            }
        }
        private void ExecuteEditActorCommand()
        {
            // An ActorId of 0 means no actor is linked. After the edit dialog, ReloadActor
            // refreshes the actor data held by the model.
            int actorId = InfoSuccursale.ActorId;
            if (actorId != 0)
            {
                ActorHelper.EditActor(actorId, Context);
                InfoSuccursale.ReloadActor();
            }
        }

        public ICommand UploadLogoCommand
        {
            get
            {
                if (m_UploadLogoCommand == null)
                {
                    // Disabled in read-only mode.
                    m_UploadLogoCommand = new RelayCommand(x => ExecuteUploadLogoCommand(), x => !IsModeConsultationOnly);
                }
                return m_UploadLogoCommand;
            }
        }
        private void ExecuteUploadLogoCommand()
        {
            // Cannot upload logo on a succursale that is not saved yet
            if (InfoSuccursale.Id == 0)
            {
                // The logo files are named after the Id, so an unsaved record with Id 0 has no
                // file name yet.
                JCMsgBox.ShowWarning(BUIStrings.InfoSuccursaleUploadSaveFirst, BUIStrings.ImportLogo);
                return;
            }

            // Choose new logo file
            OpenFileDialog fileDialog = new OpenFileDialog();
            fileDialog.Multiselect = false;
            fileDialog.Title = BUIStrings.ImportLogo;
            if (fileDialog.ShowDialog() == true)
            {
                // Make the destination path
                string directory = JCPathHelper.GetJcSrvPathFromContext(Context, JCPathHelper.c_ReportModele);

                // Example: Id 42 gives 42_Invoice.jpg and 42_AccountStatement.jpg. The chosen file
                // is copied under both names whatever its format, overwriting any existing files.
                string invoicePath = Path.Combine(directory, InfoSuccursale.Id.ToString() + "_Invoice.jpg");
                string statementPath = Path.Combine(directory, InfoSuccursale.Id.ToString() + "_AccountStatement.jpg");

                try
                {
                    // Copy the file
                    if (File.Exists(fileDialog.FileName))
                    {
                        File.Copy(fileDialog.FileName, invoicePath, true);
                        File.Copy(fileDialog.FileName, statementPath, true);

                        // Clearing the cache and notifying makes LogoSource rebuild from the newly
                        // copied file.
                        m_LogoSource = null;
                        NotifyPropertyChanged("LogoSource");
                    }
                }
                catch (Exception exc)
                {
                    // Any copy error is shown to the user; the first copy may already have
                    // succeeded when the second one fails.
                    JCMsgBox.ShowError(exc.Message, BUIStrings.ImportLogo);
                }
            }
        }
        public ImageSource LogoSource
        {
            get
            {
                if (m_LogoSource == null)
                {
                    // An unsaved record, or a missing file, yields null. Null is not cached, so
                    // later reads try again.
                    if(InfoSuccursale.Id!=0)
                    {
                        string imagePath = Path.Combine(JCPathHelper.GetJcSrvPathFromContext(Context, JCPathHelper.c_ReportModele), InfoSuccursale.Id.ToString() + "_Invoice.jpg");

                        if (File.Exists(imagePath))
                        {
                            // Build Image
                            System.Windows.Media.Imaging.BitmapImage image = null;

                            image = new System.Windows.Media.Imaging.BitmapImage();
                            image.BeginInit();
                            // IgnoreImageCache with OnLoad reads the whole file during EndInit, so
                            // the file is not kept open and a replaced logo is read fresh instead
                            // of coming from the WPF cache.
                            image.CreateOptions = System.Windows.Media.Imaging.BitmapCreateOptions.IgnoreImageCache;
                            image.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                            image.UriSource = new Uri(imagePath);
                            image.EndInit();
                            // Freezing makes the image read-only, so it can be shared across
                            // threads by the bindings.
                            image.Freeze();

                            m_LogoSource = image;
                        }
                    }                    
                }
                return m_LogoSource;
            }
        }

    }
}
