/*
 * Acts as the data context of GLInvoiceTemplateControl and wraps an InvoiceTemplateModel. Like the
 * statement editor, it has a message-language toggle, a documents grid and permission gates. It
 * also manages a code mapping reference: SearchCodeMapping and ListCodeMapping both call
 * SetCodeMapping, which looks up a mapping from the typed text and stores its Id on the model,
 * while CodeMappingNameSearch holds the text shown in the picker. The mapping behaviors grid is
 * built on demand from the model and rebuilt when the model reports a change to MappingBehaviors.
 * ShowDialog shows the modal window and then DetachModel releases handlers, cached views and the
 * search text.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Serialization;
using OBVATO.ValriRio;
using OBVATO.Business.Model;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator;
using OBVATO.Core.UI;
using OBVATO.Core.UI.Behaviors;
using OBVATO.Core.UI.Behaviors.JCObjectDependancySelection;
using OBVATO.Core.UI.Behaviors.JCObjectDependancySelector;
using OBVATO.Core.UI.ParameterImport;
using OBVATO.Utilities;
using OBVATO.Core;
using OBVATO.Core.UI.PredefinedTextBehaviorManager;
using System.Windows.Input;
using OBVATO.Reporting;
using OBVATO.ImportExport;

namespace OBVATO.Business.UI
{
    public class InvoiceTemplateEditView : BusinessObjectEditView, IJCToolbarMenu
    {
        public InvoiceTemplateEditView(InvoiceTemplateModel template, Context context = null, JCContainerManager containerManager = null)
            : base(template, context, containerManager)
        {
            ModelUniqueTag = "InvoiceTemplateEditView";
            // The search box starts with the name of the mapping the template already references.
            m_CodeMappingNameSearch = template.CodeMappingName;
            // French is the starting message language only when the current culture's two-letter
            // code is fr.
            IsStatementMessageInFrench = CultureInfo.CurrentCulture.TwoLetterISOLanguageName == "fr";
        }

        public bool ShowDialog()
        {
            this.ContainerManager.CanCloseParentWindow = true;

            JCEmptyWindow myWindow = new JCEmptyWindow()
            {
                JCIconPath = Singleton<JCCoreResource>.Instance.Dictionary["TransactionTemplateIcon"] as Style,
            };

            bool returnValue = this.ContainerManager.ShowModal(myWindow, FinanceStrings.InvoiceTemplateModalTitle, this.ControlView, this);
            // This runs after the window closes, whatever the result, and releases the model and
            // cached views before the result is returned.
            DetachModel();
            return returnValue;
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
                    // StatementMessageLabel depends on this flag, so its bindings refresh as well.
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

        private string m_CodeMappingNameSearch;
        public string CodeMappingNameSearch
        {
            get
            {
                return m_CodeMappingNameSearch;
            }
            set
            {
                // Notifies on every assignment, even when the text has not changed.
                m_CodeMappingNameSearch = value;
                NotifyPropertyChanged(nameof(CodeMappingNameSearch));
            }
        }

        private MappingBehaviorsCollectionView m_MappingBehaviorsCollectionView;
        public MappingBehaviorsCollectionView MappingBehaviorsCollectionView
        {
            get
            {
                if (m_MappingBehaviorsCollectionView == null)
                {
                    // Assigned through the property setter rather than the field, so the
                    // item-modified handler is hooked up. The view is built from the model's
                    // MappingBehaviors and CodeMappingId.
                    MappingBehaviorsCollectionView = new MappingBehaviorsCollectionView(this.TemplateModel.MappingBehaviors, TemplateModel.CodeMappingId, Context);
                }

                return m_MappingBehaviorsCollectionView;
            }
            set
            {
                if (value != m_MappingBehaviorsCollectionView)
                {
                    // The old view is unhooked before it is replaced, so its item-modified event
                    // no longer reaches this instance.
                    if (m_MappingBehaviorsCollectionView != null)
                    {
                        m_MappingBehaviorsCollectionView.CollectionItemModified -= m_MappingBehaviorsCollectionView_CollectionItemModified;
                    }

                    m_MappingBehaviorsCollectionView = value;

                    if (m_MappingBehaviorsCollectionView != null)
                    {
                        m_MappingBehaviorsCollectionView.CollectionItemModified += m_MappingBehaviorsCollectionView_CollectionItemModified;
                    }
                }
            }
        }

        private void m_MappingBehaviorsCollectionView_CollectionItemModified(object sender, CollectionItemModifiedEventArgs e)
        {
        }

        private FinancialTemplateDocumentsCollectionView m_DocumentsCollectionView;
        public FinancialTemplateDocumentsCollectionView DocumentsCollectionView
        {
            get
            {
                if (m_DocumentsCollectionView == null)
                {
                    // Built once, on first access, from the model's document collection.
                    m_DocumentsCollectionView = new FinancialTemplateDocumentsCollectionView(TemplateModel.DocumentsCollection, (int)OBVATO.Core.UI.Behaviors.HelpTopic.FinancialDocumentsTemplateSelectionControl, Context);
                }
                return m_DocumentsCollectionView;
            }
        }

        /// <summary>
        /// Checked again through the permission manager on each access. When it is true, cancel,
        /// save and save-and-create are unavailable.
        /// </summary>
        public bool IsModeConsultationOnly => !Singleton<PermissionManager>.Instance.HasAccess(-1322, 2, Context);

        public ICSRHandler CSRHandler
        {
            get
            {
                // Created with the view's Context on first read, unless a handler was already set
                // through the setter.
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
        }

        protected override void DetachModel()
        {
            base.DetachModel();
            m_Template = null;
            // The picker text is cleared along with the cached model cast, so none of this
            // template's search state stays in the view.
            m_CodeMappingNameSearch = string.Empty;

            if (m_MappingBehaviorsCollectionView != null)
            {
                m_MappingBehaviorsCollectionView.DetachCollection();
                // Cleared through the property so that the setter unhooks the item-modified
                // handler before the field becomes null.
                MappingBehaviorsCollectionView = null;
            }

            // Removes the handler that AttachModel added; a new delegate over the same method
            // compares equal to the old one.
            this.Model.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(DataPropertyChanged);
            Singleton<LocalizableStringManager>.Instance.ResetStringList("financial_model_name", Context);
            Singleton<LocalizableStringManager>.Instance.ResetStringList("financial_model_description", Context);
        }


        /// <summary>
        /// When the model reports that MappingBehaviors changed, the cached grid is dropped and its
        /// handler unhooked. The notification then makes bindings read the property again, which
        /// rebuilds the grid from the model's current list.
        /// </summary>
        public override void OnDataPropertyChanged(string propertyName)
        {
            switch (propertyName)
            {
                case "MappingBehaviors":
                    MappingBehaviorsCollectionView = null;
                    NotifyPropertyChanged(nameof(MappingBehaviorsCollectionView));
                    break;
            }
        }

        protected override FrameworkElement GetDefaultControl()
        {
            FrameworkElement view = new GLInvoiceTemplateControl();
            view.DataContext = this;
            return view;
        }

        protected override bool CanExecuteCancelCommand(object parameter)
        {
            return base.CanExecuteCancelCommand(parameter) && !IsModeConsultationOnly;
        }

        protected override bool CanExecuteDeleteCommand(object parameter)
        {
            // Delete is gated by its own permission check, separate from IsModeConsultationOnly.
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

        private InvoiceTemplateModel m_Template;
        public InvoiceTemplateModel TemplateModel
        {
            get
            {
                if (m_Template == null)
                {
                    // Caches the cast of Model. DetachModel clears the field so a later model is
                    // cast again.
                    m_Template = this.Model as InvoiceTemplateModel;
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


        private ICommand m_SearchCodeMapping;

        public ICommand SearchCodeMapping
        {
            get
            {
                if (m_SearchCodeMapping == null)
                {
                    // Search mode: an empty search string clears the mapping reference instead of
                    // running a lookup.
                    m_SearchCodeMapping = new RelayCommand(x => SetCodeMapping(x as JCObjectDependancySelectionControl.CommandParameter));
                }

                return m_SearchCodeMapping;
            }
        }

        private ICommand m_ListCodeMapping;

        public ICommand ListCodeMapping
        {
            get
            {
                if (m_ListCodeMapping == null)
                {
                    // List mode passes false, so even an empty search string goes to the lookup
                    // instead of clearing the reference.
                    m_ListCodeMapping = new RelayCommand(x => SetCodeMapping(x as JCObjectDependancySelectionControl.CommandParameter, false));
                }

                return m_ListCodeMapping;
            }
        }

        private void SetCodeMapping(JCObjectDependancySelectionControl.CommandParameter parameter, bool removeRefOnEmpty = true)
        {
            var searchString = parameter.SearchString;

            var data = parameter.Data;

            // For example, a search for "abc" runs the lookup. A search with empty text goes to
            // the else branch and sets CodeMappingId to 0. A list request with empty text still
            // runs the lookup.
            if (!string.IsNullOrEmpty(searchString) || !removeRefOnEmpty)
            {
                var codeMapping = EventHelper.LookForSimilarActivityCodeMapping(Context, searchString);

                // If no similar mapping is found, neither the model nor the search text changes.
                if (codeMapping != null)
                {
                    // The Id is written only when it differs, so choosing the current mapping
                    // again changes nothing.
                    if (TemplateModel.CodeMappingId != codeMapping.Id)
                    {
                        TemplateModel.CodeMappingId = codeMapping.Id;

                        // The search text is then taken from the model's CodeMappingName, read
                        // after the new Id has been stored.
                        CodeMappingNameSearch = TemplateModel.CodeMappingName;
                    }
                }
            }
            else
            {
                // Zero clears the reference. CodeMappingNameSearch is not updated here, so the box
                // keeps its current text.
                TemplateModel.CodeMappingId = 0;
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
