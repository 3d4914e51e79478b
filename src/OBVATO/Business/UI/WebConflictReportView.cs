/*
 * Shows a modal, virtualized grid of conflict report items fetched through a web API client with a
 * registration key, with a preview pane for the selected row. The user builds a set of search
 * terms: text typed into SearchText is split on spaces and merged into SearchNames, and single
 * terms can be removed through a command. When a report collection and a conflict list form both
 * exist, each change to the terms writes the joined terms into the form's SearchedText and
 * refreshes the filter. The base class calls the overridden factory methods to build the
 * collection, filters, columns and control, and ShowDialog clears the collection once the modal
 * call returns.
 */
using OBVATO.Core.UI;
using OBVATO.Utilities;
using OBVATO.WebApi.Client;
using AlvoBex.Client;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Business.Model;

namespace OBVATO.Business.UI
{
    public class WebConflictReportView : WebVirtualizedObjectCollectionView<ConflictReportItemViewModel>
    {
        private string m_SearchText;
        private string[] m_SearchNames;
        private System.Windows.Input.ICommand m_AppendSearchItemCommand;
        private System.Windows.Input.ICommand m_RemoveSearchItemCommand;
        WebConflictPreviewView m_ConflictPreviewView;

        /// <summary>
        /// The base receives null for its first argument, and this view keeps its own client in API
        /// instead. CreateCollection and CreateFilters use API together with RegistrationKey.
        /// </summary>
        public WebConflictReportView(WebAPIClient api, string registrationKey, ConflictListForm listForm, JCContainerManager containerManager = null)
            : base(null, listForm, containerManager)
        {
            // Every column UniqueTag built in BuildColumnDefinitions starts with this tag, for
            // example "WebConflictReportView.Result".
            this.ModelUniqueTag = "WebConflictReportView";

            API = api;
            RegistrationKey = registrationKey;
        }

        public string RegistrationKey { get; set; }
        public WebAPIClient API { get; set; }

        public string SearchText
        {
            get { return m_SearchText; }
            set
            {
                // Change notification is raised only when the text actually differs.
                if (m_SearchText != value)
                {
                    m_SearchText = value;
                    NotifyPropertyChanged("SearchText");
                }
            }
        }

        public string[] SearchNames
        {
            // The getter never returns null, so AppendSearchItem and RemoveSearchItem can call
            // Concat and Except on it directly.
            get { return m_SearchNames ?? new string[0]; }
            set
            {
                // This compares array references, so a new array counts as a change even when it
                // holds the same terms. Append and remove always assign a new array, so each call
                // updates the form and the filter.
                if (m_SearchNames != value)
                {
                    m_SearchNames = value;

                    if (ConflictReport != null && ConflictListForm != null)
                    {
                        // Terms are joined with single spaces, so ["smith","acme"] becomes "smith
                        // acme".
                        ConflictListForm.SearchedText = SearchNames != null ? String.Join(" ", SearchNames) : String.Empty;

                        UpdateFilter();
                    }

                    NotifyPropertyChanged("SearchNames");
                }
            }
        }

        public System.Windows.Input.ICommand AppendSearchItemCommand
        {
            get
            {
                if (m_AppendSearchItemCommand == null)
                {
                    // The command can run only while SearchText has content.
                    m_AppendSearchItemCommand = new RelayCommand(x => AppendSearchItem(), x => !string.IsNullOrEmpty(SearchText));
                }

                return m_AppendSearchItemCommand;
            }
        }

        public System.Windows.Input.ICommand RemoveSearchItemCommand
        {
            get
            {
                if (m_RemoveSearchItemCommand == null)
                {
                    // The command parameter is the term to remove, and the command is disabled
                    // when the parameter is not a non-empty string.
                    m_RemoveSearchItemCommand = new RelayCommand(x => RemoveSearchItem(x as string), x => !string.IsNullOrEmpty(x as string));
                }

                return m_RemoveSearchItemCommand;
            }
        }

        /// <summary>
        /// After the modal call returns, the collection is set to null before the result is passed
        /// back.
        /// </summary>
        public bool ShowDialog()
        {

            var window = new JCEmptyWindow { JCIconPath = Singleton<JCCoreResource>.Instance.Dictionary["ConflictOfInterestIcon"] as System.Windows.Style };

            var result = ContainerManager.ShowModal(window, BUIStrings.ConflictOfInterest, ControlView, this);

            Collection = null;

            return result;
        }


        protected override IList CreateCollection()
        {
            return new VirtualizedWebConflictReport(API, RegistrationKey, ConflictListForm);
        }

        protected override ObservableItemCollection<FilterViewModel> CreateFilters()
        {
            return new ObservableItemCollection<FilterViewModel>(ATConflict.GetFilters(API, RegistrationKey, ConflictListForm));
        }

        /// <summary>
        /// Items get no stored id here, so the object's hash code serves as the virtual id.
        /// </summary>
        protected override int GetVirtualObjectId(ConflictReportItemViewModel virtualObject)
        {
            return virtualObject.GetHashCode();
        }

        protected override void UpdatePreviewControl()
        {
            if (SelectedItem != null)
            {
                // The virtual item is loaded on demand before its Data is used to build the
                // preview.
                if (!SelectedItem.IsLoaded)
                    SelectedItem.Load();

                SelectedItemPreviewControl = GetPreviewModel(SelectedItem.Data as ConflictReportItemViewModel).ControlView;
            }
            else
                SelectedItemPreviewControl = null;
        }
        /// <summary>
        /// A single preview view is reused: after the first item, only its Conflict is switched. A
        /// null item returns the current view unchanged, which is null before first use.
        /// </summary>
        protected virtual WebConflictPreviewView GetPreviewModel(ConflictReportItemViewModel item = null)
        {
            if (item != null)
            {
                if (m_ConflictPreviewView == null)
                    m_ConflictPreviewView = new WebConflictPreviewView(item, null);
                else
                    m_ConflictPreviewView.Conflict = item;
            }

            return m_ConflictPreviewView;
        }

        protected override void BuildColumnDefinitions()
        {
            // One date converter instance is shared by both date columns.
            var newDateConverter = new JCDateConverter();

            ColumnDefinitions.Add(new JCTextColumnDefinition(OBVATO.Business.Model.ColumnStrings.Col_Result, "Data.Result") { IsReadOnly = true, IsSortable = true, UniqueTag = this.ModelUniqueTag + ".Result" });
            ColumnDefinitions.Add(new JCTextColumnDefinition(OBVATO.Business.Model.ColumnStrings.Col_Entity, "Data.Entity") { IsReadOnly = true, IsSortable = true, UniqueTag = this.ModelUniqueTag + ".Entity" });
            ColumnDefinitions.Add(new JCTextColumnDefinition(OBVATO.Business.Model.ColumnStrings.Col_Source, "Data.Source") { IsReadOnly = true, IsSortable = true, UniqueTag = this.ModelUniqueTag + ".Source" });
            ColumnDefinitions.Add(new JCTextColumnDefinition(OBVATO.Business.Model.ColumnStrings.Col_Number, "Data.Number") { IsReadOnly = true, IsSortable = true, UniqueTag = this.ModelUniqueTag + ".Number" });
            ColumnDefinitions.Add(new JCTextColumnDefinition(OBVATO.Business.Model.ColumnStrings.Col_Associate, "Data.Associate") { IsReadOnly = true, IsSortable = true, UniqueTag = this.ModelUniqueTag + ".Associate" });
            ColumnDefinitions.Add(new JCTextColumnDefinition(OBVATO.Business.Model.ColumnStrings.Col_Description, "Data.Description") { IsReadOnly = true, IsSortable = true, UniqueTag = this.ModelUniqueTag + ".Description" });
            ColumnDefinitions.Add(new JCTextColumnDefinition(OBVATO.Business.Model.ColumnStrings.Col_Relations,  "Data.Relation") { IsReadOnly = true, IsSortable = true, UniqueTag = this.ModelUniqueTag + ".Relation" });
            ColumnDefinitions.Add(new JCTextColumnDefinition(OBVATO.Business.Model.ColumnStrings.Col_OpenedAt, "Data.OpenedOn") { IsReadOnly = true, IsSortable = true, Converter = newDateConverter, UniqueTag = this.ModelUniqueTag + ".OpenedOn" });
            ColumnDefinitions.Add(new JCTextColumnDefinition(OBVATO.Business.Model.ColumnStrings.Col_ClosedAt, "Data.ClosedOn") { IsReadOnly = true, IsSortable = true, Converter = newDateConverter, UniqueTag = this.ModelUniqueTag + ".ClosedOn" });
        }


        /// <summary>
        /// This is null when VirtualizedObjects is not yet created or is of another type, and the
        /// SearchNames setter checks for that.
        /// </summary>
        protected VirtualizedWebConflictReport ConflictReport
        {
            get
            {
                return VirtualizedObjects as VirtualizedWebConflictReport;
            }
        }

        protected override System.Windows.FrameworkElement GetDefaultControl()
        {
            var control = new WebConflictReportControl();

            // Setting DataContext to this lets the control bind to this view's properties and
            // commands.
            control.DataContext = this;

            return control;
        }

        private ConflictListForm ConflictListForm
        {
            get
            {
                return ListForm as ConflictListForm;
            }
        }

        private void AppendSearchItem()
        {
            if (!string.IsNullOrEmpty(SearchText))
            {
                var p_current = SearchNames;
                // Empty entries from repeated spaces are dropped. For example, with current
                // ["smith"] and text "acme  smith", the added terms are ["acme","smith"], and
                // Distinct gives ["smith","acme"].
                var p_added = SearchText.Split(new string[] { " " }, StringSplitOptions.RemoveEmptyEntries);

                SearchNames = p_current.Concat(p_added).Distinct().ToArray();

                // Clearing SearchText disables AppendSearchItemCommand until more text is typed.
                SearchText = string.Empty;
            }
        }

        private void RemoveSearchItem(string searchItem)
        {
            if (!string.IsNullOrEmpty(searchItem))
            {
                var p_current = SearchNames;
                // The argument is also split on spaces, so removing "acme lee" from
                // ["smith","acme","lee"] leaves ["smith"].
                var p_removed = searchItem.Split(new string[] { " " }, StringSplitOptions.RemoveEmptyEntries);

                SearchNames = p_current.Except(p_removed).Distinct().ToArray();
            }
        }
    }
}
