/*
 * Edits an office record held in an InfoBureauModel. Around it the view builds a credit-limit
 * sub-view, a lazily loaded currency list, a branch collection view, toolbars, lookup commands and
 * a logo image. Write access to the office-info feature is checked on each read of
 * IsModeConsultationOnly. That check gates the fiscal-year edit flags and the logo upload, and at
 * construction it sets the credit-limit sub-view to read-only. Logo upload copies one file under
 * two Id-based names, and LogoSource reads the invoice copy back. JCInfoBureauMenuModel opens this
 * view for the master office.
 */
namespace OBVATO.Business.UI
{
    using OBVATO.Business.Model;
    using OBVATO.Classes;
    using OBVATO.Core.BusinessTools;
    using OBVATO.Core.DataObjects;
    using OBVATO.Core.Filter;
    using OBVATO.Core.UI;
    using OBVATO.Core.Utils;
    using OBVATO.Licensing;
    using OBVATO.Utilities;
    using Microsoft.Win32;
    using System;
    using System.Collections.ObjectModel;
    using System.IO;
    using System.Resources;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;

    public class JCInfoBureauEditView : BusinessObjectEditView, IJCToolbarMenu
    {
        /// <summary>
        /// Suffixes added to the office Id to form file names in the report model folder; Id 12
        /// gives 12_Invoice.jpg and 12_AccountStatement.jpg.
        /// </summary>
        const string c_InvoicePartialPathName = "_Invoice.jpg";
        const string c_AccountStatementPartialPathName = "_AccountStatement.jpg";

        readonly CreditLimitInfoEditView m_CreditLimitInfoEditView;
        InfoSuccursaleCollectionView m_Succursale;
        OBVATO.Core.UI.Behaviors.ICSRHandler m_CSRHandler;

        public JCInfoBureauEditView(InfoBureauModel infoBureau, Context context,
            JCContainerManager containerManager = null)
            : base(infoBureau, context, containerManager)
        {
            ModelUniqueTag = "JCInfoBureauEditView";
            // IsReadOnly is computed once here, so a permission change after construction does not
            // reach the credit-limit sub-view.
            m_CreditLimitInfoEditView =
                new CreditLimitInfoEditView(infoBureau.CreditLimitInfo, Context)
                {
                    ShowUseCreditCheckbox = false,
                    IsReadOnly = IsModeConsultationOnly
                };
        }

        public CurrencyCollection Currencies
        {
            get
            {
                if (m_Currencies == null)
                {
                    // Loads only currencies whose IsoCode matches an entry of the two-code array,
                    // once per view.
                    var filter = new Criterion(BusinessEntity.Currency, CurrencyAttributes.IsoCode, new string[] { "CAD", "USD" }, Criterion.Operators.CONTAINS);

                    m_Currencies = new CurrencyCollection(Context);
                    m_Currencies.Load(filter);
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
                    // Search variants clear the template when the typed text is empty. List
                    // variants pass false, so they always run a lookup, even with empty text.
                    m_SearchInvoiceTemplateCommand = new RelayCommand((x) => SetInvoiceTemplate(x as OBVATO.Business.UI.JCObjectDependancySelectionControl.CommandParameter));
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
                    m_ListInvoiceTemplateCommand = new RelayCommand((x) => SetInvoiceTemplate(x as OBVATO.Business.UI.JCObjectDependancySelectionControl.CommandParameter, false));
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
                    // The command parameter's Data must carry the SystemAccount whose account is
                    // being chosen.
                    m_SearchGLAccountCommand = new RelayCommand((x) => SetGLAccountInSytemAccount(x as OBVATO.Business.UI.JCObjectDependancySelectionControl.CommandParameter));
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
                    m_ListGLAccountCommand = new RelayCommand((x) => SetGLAccountInSytemAccount(x as OBVATO.Business.UI.JCObjectDependancySelectionControl.CommandParameter, false));
                }

                return m_ListGLAccountCommand;
            }
        }

        public bool CanEditFiscalYearStart
        {
            get { return InfoBureau.CanEditFiscalYearStart && !IsModeConsultationOnly; }
        }

        public bool CanEditFiscalYearEnd
        {
            get { return InfoBureau.CanEditFiscalYearEnd && !IsModeConsultationOnly; }
        }

        public bool CanEditFinancialYearConversion
        {
            get { return InfoBureau.CanEditFinancialYearConversion && !IsModeConsultationOnly; }
        }

        public bool IsModeConsultationOnly
        {
            // Evaluated on every read, so each binding that uses it queries the permission manager
            // again.
            get { return !Singleton<OBVATO.Core.BusinessTools.PermissionManager>.Instance.HasAccess(OBVATO.Classes.FeatureIds.AdminOfficeInfoFeature, OBVATO.Core.BusinessTools.BTFeaturePermission.Actions.Write, Context); }
        }

        public CreditLimitInfoEditView CreditLimitInfoEditView
        {
            get { return m_CreditLimitInfoEditView; }
        }

        public InfoSuccursaleCollectionView Succursales
        {
            get
            {
                // Stays null for single-office records; for multi-office records it is built once
                // and listens for reload requests.
                if (m_Succursale == null && InfoBureau.IsMultiBureau)
                {
                    m_Succursale = new InfoSuccursaleCollectionView(InfoBureau.Succursales, Context, ContainerManager);
                    m_Succursale.OnReloadCollection += OnReloadSuccursales;
                }
                return m_Succursale;
            }
        }

        void OnReloadSuccursales(object sender, EventArgs e)
        {
            // Reloads the model's branch list and hands the new collection to the existing view.
            if (m_Succursale != null)
            {
                InfoBureau.ReloadSuccursales();
                m_Succursale.Collection = InfoBureau.Succursales;
            }
        }

        public OBVATO.Core.UI.Behaviors.ICSRHandler CSRHandler
        {
            get
            {
                if (m_CSRHandler == null)
                {
                    // Created on first read unless a handler was assigned earlier; the setter
                    // notifies only when the reference changes.
                    m_CSRHandler = new OBVATO.Business.UI.ValriRio.CSRHandler(Context);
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

        public bool ShowDialog()
        {
            if (Model.IsNew)
            {
                Title = BUIStrings.InfoBureauNewModalTitle;
            }
            else
            {
                // A saved record gets the actor name in the title; a new one gets a fixed title.
                Title = string.Format(BUIStrings.InfoBureauEditModalTitle, InfoBureau.ActorName);
            }

            JCEmptyWindow emptyWindow = new JCEmptyWindow() { MinWidth = 400, MinHeight = 400, Width = 600, Height = 400 };
            // Returns the modal result from the container manager, shown in a 600 by 400 window
            // that cannot shrink below 400 by 400.
            return ContainerManager.ShowModal(emptyWindow, Title, ControlView, this);
        }

        protected override FrameworkElement GetDefaultControl()
        {
            FrameworkElement view = new JCInfoBureauEditControl();
            view.DataContext = this;
            return view;
        }

        protected InfoBureauModel InfoBureau
        {
            get { return this.Model as InfoBureauModel; }
        }

        protected override void AttachModel()
        {
            base.AttachModel();
            // A null property name follows the INotifyPropertyChanged convention for "all
            // properties changed", so every binding re-reads after a model is attached.
            this.NotifyPropertyChanged(null);
        }

        protected override void DetachModel()
        {
            base.DetachModel();
            if (m_Succursale != null)
            {
                // The branch view is detached, unhooked and cleared so the next Succursales read
                // builds a fresh view for whatever model comes next.
                m_Succursale.DetachCollection();
                m_Succursale.OnReloadCollection -= OnReloadSuccursales;
                m_Succursale = null;
            }
        }

        protected override bool CanExecuteDeleteCommand(object parameter)
        {
            // Deleting needs the base rule, a successful license check and delete permission on
            // the office-info feature, all three together.
            return base.CanExecuteDeleteCommand(parameter)
                && LicensingRights.IsAllowed("JEMBU", false, Context).Successful
                && Singleton<OBVATO.Core.BusinessTools.PermissionManager>.Instance.HasAccess(OBVATO.Classes.FeatureIds.AdminOfficeInfoFeature, OBVATO.Core.BusinessTools.BTFeaturePermission.Actions.Delete, Context);
        }

        void SetInvoiceTemplate(JCObjectDependancySelectionControl.CommandParameter param, bool removeRefOnEmpty = true)
        {
            string searchString = param.SearchString;
            // Runs a lookup when there is text, or when clearing is turned off. If no template
            // matches, the current InvoiceTemplateId is kept.
            if (!string.IsNullOrEmpty(searchString) || removeRefOnEmpty == false)
            {
                var template = LedgerHelper.LookForSimilarTemplateName(Context, FinancialTemplateType.Invoice, searchString, true);

                if (template != null)
                {
                    InfoBureau.InvoiceTemplateId = template.Id;
                }
            }
            else
            {
                // Reached only when the text is empty and removeRefOnEmpty is true.
                InfoBureau.InvoiceTemplateId = null;
            }
        }

        void SetGLAccountInSytemAccount(JCObjectDependancySelectionControl.CommandParameter param, bool removeRefOnEmpty = true)
        {
            string searchString = param.SearchString;

            OBVATO.Core.DataObjects.SystemAccount systemAccount = param.Data as OBVATO.Core.DataObjects.SystemAccount;
            if (systemAccount == null)
            {
                // Without a SystemAccount in Data there is nothing to update, so the command does
                // nothing.
                return;
            }

            if (!string.IsNullOrEmpty(searchString) || removeRefOnEmpty == false)
            {
                // no change on recordset
                if (systemAccount.AccountRef != null && searchString == systemAccount.AccountRef.Number)
                {
                    // just return, the systemaccount is the same
                    return;
                }

                // accept 1 category depending on the systemaccount
                GLAccountCategory accountCategory = BTInfoBureau.GetGLAccountCategoryFromClassId(systemAccount.SystemId);
                // The lookup is limited to the one category derived from the account's SystemId.
                // If nothing is found, AccountId keeps its current value.
                var account = LedgerHelper.LookForSimilarGLAccountNumber(Context, searchString, new GLAccountCategory[] { accountCategory }, null, true, true);

                if (account != null)
                {
                    systemAccount.AccountId = account.Id;
                }
            }
            else
            {
                // Empty text with clearing allowed unlinks the account from the system account.
                systemAccount.AccountId = null;
            }
        }

        public System.Collections.ObjectModel.ObservableCollection<IJCExecutableItem> LeftToolbarItems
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

        public System.Collections.ObjectModel.ObservableCollection<IJCExecutableItem> RightToolbarItems
        {
            get
            {
                if (m_RightToolbarItems == null)
                {
                    m_RightToolbarItems = new ObservableCollection<IJCExecutableItem>();
                    // The save item is added only when the list is first created, so repeated
                    // reads do not duplicate it.
                    m_RightToolbarItems.Add(GetSaveToolbarItemModel());
                }

                return m_RightToolbarItems;
            }
        }

        public ICommand EditActorCommand
        {
            get
            {
                if (m_EditActorCommand == null)
                {
                    m_EditActorCommand = new RelayCommand((x) => ExecuteEditActorCommand());
                }

                return m_EditActorCommand;
            }
        }

        void ExecuteEditActorCommand()
        {
            int actorId = InfoBureau.ActorId;
            // An ActorId of 0 means there is no actor to edit.
            if (actorId != 0)
            {
                OBVATO.Business.UI.ActorHelper.EditActor(actorId, Context);

                if (InfoBureau.IsMultiBureau)
                {
                    // After the actor is edited, the branch list is reloaded so the view shows
                    // current data.
                    OnReloadSuccursales(this, null);
                }
            }
        }

        public ICommand UploadLogoCommand
        {
            get
            {
                if (m_UploadLogoCommand == null)
                {
                    // The command is enabled only while the user has write access.
                    m_UploadLogoCommand = new RelayCommand((x) => ExecuteUploadLogoCommand(), (x) => { return !IsModeConsultationOnly; });
                }

                return m_UploadLogoCommand;
            }
        }


        void ExecuteUploadLogoCommand()
        {

            // File names are built from the Id, so an unsaved record (Id 0) has no place to store
            // a logo yet.
            if (InfoBureau.Id == 0)
            {
                JCMsgBox.ShowWarning(BUIStrings.InfoSuccursaleUploadSaveFirst, BUIStrings.ImportLogo);
                return;
            }

            Microsoft.Win32.OpenFileDialog openFileDialog = new Microsoft.Win32.OpenFileDialog();
            openFileDialog.Multiselect = false;
            openFileDialog.Title = BUIStrings.ImportLogo;

            if (openFileDialog.ShowDialog() == true)
            {

                // Both copies go in the report model folder resolved from the context.
                string logoPath = JCPathHelper.GetJcSrvPathFromContext(Context, JCPathHelper.c_ReportModele);

                string newImagePath = Path.Combine(logoPath, InfoBureau.Id.ToString() + c_InvoicePartialPathName);
                string normalImagePath = Path.Combine(logoPath, InfoBureau.Id.ToString() + c_AccountStatementPartialPathName);
                try
                {
                    if (File.Exists(openFileDialog.FileName))
                    {
                        // The same source file is written under both names, overwriting older
                        // logos.
                        File.Copy(openFileDialog.FileName, newImagePath, true);
                        File.Copy(openFileDialog.FileName, normalImagePath, true);
                        // Clearing the cached image and raising the notification makes LogoSource
                        // load the new file on the next read.
                        m_LogoSource = null;
                        this.NotifyPropertyChanged("LogoSource");
                    }
                }
                catch (Exception ex)
                {
                    // Any failure while copying, such as an access or path error, is shown to the
                    // user instead of being thrown.
                    OBVATO.Core.UI.JCMsgBox.ShowError(ex.Message, BUIStrings.ImportLogo);
                }
            }
        }
        public ImageSource LogoSource
        {
            get
            {
                // Tries again on each read until a saved record's invoice logo file exists; the
                // image is cached after that.
                if (m_LogoSource == null && InfoBureau.Id != 0)
                {
                    var logoPath = Path.Combine(JCPathHelper.GetJcSrvPathFromContext(Context, JCPathHelper.c_ReportModele), InfoBureau.Id.ToString() + c_InvoicePartialPathName);
                    if (File.Exists(logoPath))
                    {
                        BitmapImage logoImage = null;
                        logoImage = new BitmapImage();
                        logoImage.BeginInit();
                        // IgnoreImageCache makes WPF read the overwritten file instead of an image
                        // cached for the same URI.
                        logoImage.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
                        // OnLoad reads the whole image into memory when EndInit runs, so the file
                        // is not held open and a later upload can overwrite it.
                        logoImage.CacheOption = BitmapCacheOption.OnLoad;
                        logoImage.UriSource = new Uri(logoPath);
                        logoImage.EndInit();
                        // Freezing makes the bitmap immutable, so it can be used across threads.
                        logoImage.Freeze();
                        m_LogoSource = logoImage;
                    }
                }

                return m_LogoSource;
            }
        }

        /// <summary>
        /// Backing fields for the lazily created properties above; each is set on first read and
        /// reused after that.
        /// </summary>
        OBVATO.Core.DataObjects.CurrencyCollection m_Currencies;
        ObservableCollection<IJCExecutableItem> m_LeftToolbarItems;
        ObservableCollection<IJCExecutableItem> m_RightToolbarItems;
        ICommand m_EditActorCommand;
        ICommand m_UploadLogoCommand;
        ImageSource m_LogoSource;
        ICommand m_SearchInvoiceTemplateCommand;
        ICommand m_ListInvoiceTemplateCommand;
        ICommand m_ListGLAccountCommand;
        ICommand m_SearchGLAccountCommand;
    }

    /// <summary>
    /// Tile menu entry whose command opens the office editor for the context's master office.
    /// </summary>
    public class JCInfoBureauMenuModel : JCTileItemMenuModel
    {
        public JCInfoBureauMenuModel(Context context, JCContainerManager containerManager = null)
            : base(BUIStrings.ManageOfficeTitle, context, containerManager)
        {
            Icon = new JCIcon("CompanyIcon");
            // The command is tied to read permission on the office-info feature and passes null as
            // its fourth argument.
            DoCommand = new NamedRelayCommand(BUIStrings.ManageOfficeTitle, x =>
                            {
                                JCInfoBureauEditView view = new JCInfoBureauEditView(new InfoBureauModel(Context.GetMasterInfoBureau()), Context);
                                view.ShowDialog();
                            }, null, OBVATO.Classes.FeatureIds.AdminOfficeInfoFeature, OBVATO.Core.BusinessTools.BTFeaturePermission.Actions.Read);
        }
    }
}
