/*
 * Acts as the data context of GLStatementTemplateControl and wraps an
 * AccountStatementTemplateModel with extra UI state. It shows the annual interest rate as a
 * percentage over the model's fraction, and it offers a French/English toggle for the statement
 * message, with the starting language taken from the current culture. It also builds a documents
 * grid on demand, and its permission checks gate the cancel, save and delete commands. ShowDialog
 * runs the modal window and then calls DetachModel. DetachModel unhooks the model's change
 * handler, drops the cached model cast and documents view, and resets two localizable string
 * lists.
 */
using OBVATO.Business.Model;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;
using OBVATO.Core.UI.Behaviors;
using OBVATO.ImportExport;
using OBVATO.Utilities;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows;
using System.Windows.Input;
using OBVATO.Core;
using OBVATO.Reporting;
using OBVATO.Core.UI.Behaviors.JCObjectDependancySelection;
using OBVATO.Core.UI.Behaviors.FinancialInvoice;
using System.Windows.Controls;

namespace OBVATO.Business.UI
{
    public class AccountStatementTemplateEditView : BusinessObjectEditView, IJCToolbarMenu
    {
        public AccountStatementTemplateEditView(AccountStatementTemplateModel template, Context context = null, JCContainerManager containerManager = null)
            : base(template, context, containerManager)
        {
            ModelUniqueTag = "StatementTemplateEditView";
            // The message language starts as French only when the current culture's two-letter
            // code is fr; otherwise it starts as English. SwitchLanguageCommand flips it later.
            IsStatementMessageInFrench = CultureInfo.CurrentCulture.TwoLetterISOLanguageName == "fr";
        }

        public bool ShowDialog()
        {
            this.ContainerManager.CanCloseParentWindow = true;

            JCEmptyWindow window = new JCEmptyWindow()
            {
                JCIconPath = Singleton<JCCoreResource>.Instance.Dictionary["FacturationIcon"] as Style,
                SizeToContent = SizeToContent.WidthAndHeight
            };

            bool ret = this.ContainerManager.ShowModal(window, FinanceStrings.AccountStatementTemplateTitle, this.ControlView, this);
            // This runs after the window closes, whatever the result, so the view lets go of the
            // model before the result is returned to the caller.
            DetachModel();
            return ret;
        }

        private bool m_IsStatementMessageInFrench;

        public bool IsStatementMessageInFrench
        {
            get { return m_IsStatementMessageInFrench; }
            set
            {
                if (m_IsStatementMessageInFrench != value)
                {
                    m_IsStatementMessageInFrench = value;

                    //user modified value
                    NotifyPropertyChanged(nameof(IsStatementMessageInFrench));
                    // StatementMessageLabel is derived from this flag, so its bindings must be
                    // told to refresh too.
                    NotifyPropertyChanged(nameof(StatementMessageLabel));
                }
            }
        }

        public string StatementMessageLabel
        {
            get
            {
                return this.IsStatementMessageInFrench ? "FR" : "EN";
            }
        }

        public decimal AnnualInterestRateInPercentage
        {
            // The model stores a fraction. For example, a stored 0.05 is shown as 5, and a stored
            // zero or negative value is shown as 0.
            get { return TemplateModel.AnnualInterestRate > 0 ? TemplateModel.AnnualInterestRate * 100 : 0; }
            set
            {
                // This compares against the same percentage the getter returns, so setting the
                // value already shown raises no notification.
                if ((TemplateModel.AnnualInterestRate > 0 ? TemplateModel.AnnualInterestRate * 100 : 0) != value)
                {
                    // Converts the percentage back to a fraction. Entering 7.5 stores 0.075, and
                    // entering 0 or a negative number stores 0.
                    TemplateModel.AnnualInterestRate = value > 0 ? value / 100 : 0;
                    NotifyPropertyChanged(nameof(AnnualInterestRateInPercentage));
                }
            }
        }

        private FinancialTemplateDocumentsCollectionView m_DocumentsCollectionView;
        public FinancialTemplateDocumentsCollectionView DocumentsCollectionView
        {
            get
            {
                // Built on first access from the model's document collection. DetachModel clears
                // it, so the next access after a new model builds it again.
                if (m_DocumentsCollectionView == null)
                {
                    m_DocumentsCollectionView = new FinancialTemplateDocumentsCollectionView(TemplateModel.DocumentsCollection, (int)OBVATO.Core.UI.Behaviors.HelpTopic.AccountStatementDocumentsTemplateSelectionControl, Context);
                }

                return m_DocumentsCollectionView;
            }
        }

        /// <summary>
        /// Checked again through the permission manager on each access. When it is true, cancel,
        /// save and save-and-create are disabled.
        /// </summary>
        public bool IsModeConsultationOnly => !Singleton<PermissionManager>.Instance.HasAccess(-1323, 2, Context);

        public ICSRHandler CSRHandler
        {
            get
            {
                // Created with the view's Context on first read, unless a handler was already
                // assigned through the setter.
                if (m_CSRHandler == null)
                    m_CSRHandler = new ValriRio.CSRHandler(this.Context);
                return m_CSRHandler;
            }
            set
            {
                if (m_CSRHandler != value)
                {
                    m_CSRHandler = value;
                    NotifyPropertyChanged(nameof(CSRHandler));
                }
            }
        }

        private ICSRHandler m_CSRHandler;

        protected override void AttachModel()
        {
            base.AttachModel();
            NotifyPropertyChanged();

            //rules
            this.Model.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(DataPropertyChanged);

            // Both of these properties read the newly attached model, so bindings are told to read
            // them again.
            NotifyPropertyChanged(nameof(DocumentsCollectionView));
            NotifyPropertyChanged(nameof(AnnualInterestRateInPercentage));
        }

        protected override void DetachModel()
        {
            base.DetachModel();
            // Clearing the cached cast makes TemplateModel read Model again the next time it is
            // used.
            m_Template = null;

            // A new delegate over the same method compares equal, so this removes the handler that
            // AttachModel added.
            this.Model.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(DataPropertyChanged);

            if (m_DocumentsCollectionView != null)
            {
                // The documents view is detached from its collection before it is dropped, so it
                // no longer follows the old model's documents.
                m_DocumentsCollectionView.DetachCollection();
                m_DocumentsCollectionView = null;
            }
            Singleton<LocalizableStringManager>.Instance.ResetStringList("financial_model_name", Context);
            Singleton<LocalizableStringManager>.Instance.ResetStringList("financial_model_description", Context);
        }

        protected override FrameworkElement GetDefaultControl()
        {
            FrameworkElement view = new GLStatementTemplateControl();
            view.DataContext = this;
            return view;
        }

        protected override bool CanExecuteCancelCommand(object parameter)
        {
            return base.CanExecuteCancelCommand(parameter) && !IsModeConsultationOnly;
        }

        protected override bool CanExecuteDeleteCommand(object parameter)
        {
            // Delete uses its own permission check rather than IsModeConsultationOnly.
            return base.CanExecuteDeleteCommand(parameter) && Singleton<PermissionManager>.Instance.HasAccess(-1340, 4, Context);
        }

        protected override bool CanExecuteSaveAndCreateCommand(object parameter)
        {
            return base.CanExecuteSaveAndCreateCommand(parameter) && !IsModeConsultationOnly;
        }

        protected override bool CanExecuteSaveCommand(object parameter)
        {
            return base.CanExecuteSaveCommand(parameter) && !IsModeConsultationOnly;
        }

        private AccountStatementTemplateModel m_Template;
        public AccountStatementTemplateModel TemplateModel
        {
            get
            {
                if (m_Template == null)
                {
                    // Caches the cast of Model. If Model is not an AccountStatementTemplateModel,
                    // the field stays null and the cast is tried again on each access.
                    m_Template = this.Model as AccountStatementTemplateModel;
                }

                return m_Template;
            }
        }

        private ObservableCollection<IJCExecutableItem> m_LeftToolbarItems;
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

        private ObservableCollection<IJCExecutableItem> m_RightToolbarItems;

        public ObservableCollection<IJCExecutableItem> RightToolbarItems
        {
            get
            {
                if (m_RightToolbarItems == null)
                {
                    m_RightToolbarItems = new ObservableCollection<IJCExecutableItem>();
                }

                return m_RightToolbarItems;
            }
        }

        public ICommand SwitchLanguageCommand
        {
            get
            {
                // A new command is created on each read of the property. Each one toggles the
                // message language, which also refreshes StatementMessageLabel.
                return new RelayCommand
                    (
                     x =>
                     {
                         IsStatementMessageInFrench = !IsStatementMessageInFrench;

                     }
                     );
            }
        }
    }
}
