using OBVATO.Business.Model;
using OBVATO.Business.UI.BTonline;
using OBVATO.Classes;
using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.BusinessTools.SearchEngine;
using OBVATO.Core.CaseManagement.BO;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.BusinessTools;
using OBVATO.Core.DocGenerator.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.UI;
using OBVATO.Utilities;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;


namespace OBVATO.Business.UI
{
    /// <summary>
    /// Indexed excel template list view
    /// </summary>
    public class IndexedExcelTemplateCollectionView : JCIndexedObjectCollectionView<IndexedObject<ExcelTemplate>>
    {
        #region Attributes

        // view
        private ExcelTemplateView m_ExcelTemplateView;


        #endregion Attributes

        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="presetCriteria">The preset criteria.</param>
        /// <param name="CloseOnSelect">if set to <c>true</c> [close on select].</param>
        /// <param name="context">The context.</param>
        /// <param name="containerManager">The container manager.</param>
        public IndexedExcelTemplateCollectionView(Core.Filter.ICriteria presetCriteria, bool CloseOnSelect, Context context, JCContainerManager containerManager = null)
            : base(presetCriteria, context, containerManager, CloseOnSelect)
        {
            // Multiple selection is on, so GetSelectedIds can return several ids; GetSelectedId
            // and GetSelectedTemplate serve the single-item preview and delete paths.
            AllowSelectionMultiple = true;
            ModelUniqueTag = "IndexedExcelTemplateCollectionView";
            ShowFilterActive = true;
            CanEditPivotColumn = true;
            CanEditFilters = true;
        }

        #endregion Constructors

        #region methods

        /// <summary>
        /// Shows the dialog.
        /// </summary>
        /// <returns></returns>
        public bool ShowDialog()
        {
            // The same window class is used for both the modal picker and the non-modal management
            // list; only CloseOnSelect decides which.
            JCEmptyWindow window = new JCEmptyWindow() { JCIconPath = OBVATO.Utilities.Singleton<JCCoreResource>.Instance.Dictionary["ExcelIcon"] as Style };
            if (CloseOnSelect)
            {
                // In picker mode ShowModal blocks until the window closes, so the collection can
                // be detached right after and the result reports whether a selection was accepted.
                bool result = ContainerManager.ShowModal(window, GetWindowTitle(), ControlView, this);
                this.DetachCollection();
                return result;
            }
            // Non-modal mode returns at once with true; the collection stays live until the
            // window's Closed event clears it.
            ContainerManager.ShowNonModal(window, GetWindowTitle(), ControlView, this);
            // when the window is closed, we take some actions (as the viewmodel won't be informed that it is closed)
            window.Closed += (x, y) => { Collection = null; };
            return true;
        }

        /// <summary>
        /// the list, whatever happened, see IndexedExcelTemplateCollectionView.GetSelectedTemplates
        /// </summary>
        /// <returns></returns>
        public ExcelTemplateCollection GetAllTemplate()
        {
            // Loads every template the list knows about, selected or not, sorted by id; returns an
            // empty collection when the indexed list is not yet created or has no ids.
            ExcelTemplateCollection templateCollection;
            templateCollection = new ExcelTemplateCollection(Context);
            templateCollection.SortDescriptor.Add(DocGeneratorEntity.ExcelTemplate, StandardAttributes.Id, SortOrder.Ascend);
            // IndexedExcelTemplates is null when Collection is not the virtualized type, for
            // example after the non-modal window has closed and set Collection to null.
            if (IndexedExcelTemplates != null)
            {
                // load all Templates based on selected and not selected, because we might have to delete unselected ones.
                int[] ids = GetAllIds();
                // then load.
                if (ids.Length > 0)
                    templateCollection.Load(new Criterion(DocGeneratorEntity.ExcelTemplate, StandardAttributes.Id, ids, Criterion.Operators.EqualTo));
            }
            return templateCollection;
        }

        /// <summary>
        /// only the selected ones.
        /// </summary>
        /// <returns></returns>
        public ExcelTemplateCollection GetSelectedTemplates()
        {
            // Loads only the selected ids, sorted ascending by id; with no selection the returned
            // collection is empty rather than null.
            ExcelTemplateCollection templateCollection;
            // get from database
            templateCollection = new ExcelTemplateCollection(Context);
            templateCollection.SortDescriptor.Add(DocGeneratorEntity.ExcelTemplate, StandardAttributes.Id, SortOrder.Ascend);
            // An empty id array skips the Load call, because a criterion over zero ids would have
            // nothing to match.
            int[] selectedIds = GetSelectedIds();
            // then load.
            if (selectedIds.Length > 0)
                templateCollection.Load(new Criterion(DocGeneratorEntity.ExcelTemplate, StandardAttributes.Id, selectedIds, Criterion.Operators.EqualTo));
            return templateCollection;
        }

        /// <summary>
        /// Get the selected template.
        /// </summary>
        /// <returns></returns>
        public ExcelTemplate GetSelectedTemplate()
        {
            // Returns null when nothing is selected, since GetSelectedId yields a value of zero or
            // less in that case.
            ExcelTemplate template = null;
            int templateId = GetSelectedId();
            if (templateId > 0)
            {
                template = OBVATO.Utilities.Singleton<ExcelTemplateCreator>.Instance.Create(templateId, Context);
            }
            return template;
        }

        /// <summary>
        /// Create the filtered collection
        /// </summary>
        /// <param name="context"></param>
        /// <param name="presetCriteria"></param>
        /// <returns></returns>
        protected override IList CreateCollection(Context context, ICriteria presetCriteria)
        {
            // The preset criteria are not passed on; filtering comes from CreateFilters and
            // SyncFilters instead.
            return new VirtualizedIndexedExcelTemplateCollection(context);
        }

        /// <summary>
        /// Create the collection's filters
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        protected override FilterCollection CreateFilters(Context context)
        {
            return new IndexedExcelTemplateFilters(context);
        }

        /// <summary>
        /// Adds a new template. Handle according to if this is the list just to select template to print, or if it is the list to manage everything.
        /// </summary>
        /// <param name="parameter"></param>
        protected override void ExecuteAddItem(object parameter)
        {
            // A new template starts with id 0 and DataType None; it stays in NewItem, outside the
            // list, until the embedded view saves it.
            ExcelTemplateModel newModel = new ExcelTemplateModel(new ExcelTemplate(0,Context) { DataType = (int)SupportedTypes.None });
            NewItem = newModel;
        }

        /// <summary>
        /// Can exec add item
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        protected override bool CanExecuteAddItem(object parameter)
        {
            // Only one unsaved new item may exist at a time; adding is blocked until NewItem is
            // cleared by save or delete.
            return NewItem == null && OBVATO.Utilities.Singleton<PermissionManager>.Instance.HasAccess(FeatureIds.ExcelTemplateCRUDFeature, 3, Context);
        }

        /// <summary>
        /// Open selected item (print list). Has to handle pivot actions
        /// </summary>
        /// <param name="parameter"></param>
        protected override void ExecuteOpenItem(object parameter)
        {
            // on double click, mimicks the based implementation. it seems that the window is closed in AcceptSelection, from the current action.
            if (SelectedItems.Any() && CloseOnSelect)
                ContainerManager.CloseContainer(true);
        }

        /// <summary>
        /// Deletes a template.
        /// </summary>
        /// <param name="parameter"></param>
        protected override void ExecuteDeleteItem(object parameter)
        {
            // Delete has two meanings: with no pending new item it deletes the selected stored
            // template; otherwise it discards the unsaved new item.
            if (NewItem == null)
            {
                int selectedId = GetSelectedId();
                if (selectedId > 0)
                {
                    ExcelTemplate dataObject = OBVATO.Utilities.Singleton<ExcelTemplateCreator>.Instance.Create(selectedId, Context);
                    // The template is loaded before the confirmation prompt, so a row whose id no
                    // longer resolves is still offered for deletion.
                    if (JCMsgBox.ShowYesNo(UIStrings.TxtDeleteConfirm, MessageBoxYesNoAction.Delete, "") == MessageBoxResult.Yes)
                    {
                        ExcelTemplateModel model = new ExcelTemplateModel(dataObject);
                        Status status = model.Delete();
                        // On failure the list is not refreshed, so the row stays visible next to
                        // the error message.
                        if (status != Status.NoError)
                        {
                            JCMsgBox.ShowError(string.Format(UIStrings.ErrDeleteStatus, CoreStringsHelper.GetStatusString(status)), "");
                            return;
                        }
                        // Refreshing the filter reloads the virtualized list so the deleted row
                        // disappears.
                        this.UpdateFilter();
                    }
                }
                return;
            }

            // Discarding a new item also unhooks the save handler, so a later save of another
            // model cannot clear NewItem by mistake.
            if (NewItem is ExcelTemplateModel && m_ExcelTemplateView != null)
            {
                m_ExcelTemplateView.OnDataSaved -= onNewDataSaved;
                NewItem = null;
            }
        }

        /// <summary>
        /// Can exec delete item
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        protected override bool CanExecuteDeleteItem(object parameter)
        {
            // Delete is also enabled when only an unsaved new item exists, so the same button
            // cancels an add.
            return ((SelectedItems != null && SelectedItems.Any()) || NewItem != null)
                && OBVATO.Utilities.Singleton<PermissionManager>.Instance.HasAccess(FeatureIds.ExcelTemplateCRUDFeature, 4, Context);
        }

        /// <summary>
        /// Updates the item preview.
        /// </summary>
        protected override void UpdatePreviewControl()
        {
            SelectedItemPreviewControl = GetEditControl();
        }

        /// <summary>
        /// Get the editcontrol
        /// </summary>
        /// <returns></returns>
        private FrameworkElement GetEditControl()
        {
            // The preview shows the selected stored template only when no new item is pending; a
            // pending new item always wins.
            if (NewItem == null)
            {
                // if no item selected. we could consider creating a view as well.
                ExcelTemplate template = GetSelectedTemplate();
                // In the picker popup no edit view is built and the preview stays empty.
                if (template != null && CloseOnSelect == false)//Ensure this happens only in the non-popup window
                {
                    // One ExcelTemplateView is reused for all previews; only its Model is swapped,
                    // which keeps the same control instance on screen.
                    if (m_ExcelTemplateView == null)
                    {
                        m_ExcelTemplateView = new ExcelTemplateView(new ExcelTemplateModel(template), Context);
                    }
                    else
                    {
                        m_ExcelTemplateView.Model = new ExcelTemplateModel(template);
                    }
                    return m_ExcelTemplateView.ControlView;
                }
            }
            else
            {
                ExcelTemplateModel newModel = NewItem as ExcelTemplateModel;
                if (newModel != null)
                {
                    if (m_ExcelTemplateView == null)
                    {
                        m_ExcelTemplateView = new ExcelTemplateView(newModel, Context);
                    }
                    else
                    {
                        m_ExcelTemplateView.Model = newModel;
                    }
                    // this will add new item to the list/context
                    m_ExcelTemplateView.OnDataSaved -= onNewDataSaved;
                    m_ExcelTemplateView.OnDataSaved += onNewDataSaved;
                    return m_ExcelTemplateView.ControlView;
                }
            }
            // otherwise no item selected, so no control to show preview.
            return null;
        }

        /// <summary>
        /// Build the columns
        /// </summary>
        protected override void BuildColumnDefinitions()
        {
            ColumnDefinitions.Add(new JCTextColumnDefinition(BUIStrings.TxtName, "Data.Name")
            {
                IsReadOnly = true,
                IsSortable = true,
                UniqueTag = $"IndexedExcelTemplateCollectionView.Name"

            });
            ColumnDefinitions.Add(new JCTextColumnDefinition(BUIStrings.TxtDescription, "Data.Description")
            {
                IsReadOnly = true,
                IsSortable = true,
                UniqueTag = $"IndexedExcelTemplateCollectionView.Description"

            });

        }

        /// <summary>
        /// Builds the toolbars
        /// </summary>
        protected override void BuildToolBar()
        {
            base.BuildToolBar();
            // The picker only needs an accept button; add and delete are offered only in the
            // management window.
            if (CloseOnSelect)
            {
                // simple
                RightToolbarItems.Add(new JCStandardToolbarItemModel(OBVATO.Utilities.Singleton<JCCoreResource>.Instance.Dictionary["ToolbarOkIconButton"] as Style, this.AcceptSelectionCommand, UIStrings.TxtAcceptSelect));
            }
            else
            {
                if (CanAddItems)
                    RightToolbarItems.Add(new JCStandardToolbarItemModel(JCCoreControl.ResourceDictionary["AddButton"] as Style, this.AddItemCommand, UIStrings.AddItemCommand));
                RightToolbarItems.Add(new JCStandardToolbarItemModel(OBVATO.Utilities.Singleton<JCCoreResource>.Instance.Dictionary["DeleteButton"] as Style, this.DeleteItemCommand, UIStrings.ToolTipDelete));
            }
        }

        /// <summary>
        /// Synchonize filters
        /// </summary>
        /// <param name="filters"></param>
        protected override void SyncFilters(FilterCollection filters)
        {
            // Business filters are synced into the shared filter set before the base class applies
            // them.
            BTExcelTemplate.SyncFilters(Context, filters, m_normalFilters, null, true);
            base.SyncFilters(filters);
        }

        #endregion Methods

        #region Properties

        private VirtualizedIndexedExcelTemplateCollection IndexedExcelTemplates
        {
            // Null when Collection has been cleared or is of another type; callers check for this.
            get { return Collection as VirtualizedIndexedExcelTemplateCollection; }
        }

        #endregion Properties

        #region Private/Protected methods

        /// <summary>
        /// Get window title
        /// </summary>
        /// <returns></returns>
        private string GetWindowTitle()
        {
            return BUIStrings.ExcelTemplateManagement;
        }

        /// <summary>
        /// Handler when data is saved on the embedded view
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void onNewDataSaved(object sender, EventArgs e)
        {
            // The handler removes itself on first save, so each new item clears NewItem exactly
            // once.
            ExcelTemplateView view = sender as ExcelTemplateView;
            if (view != null)
                view.OnDataSaved -= onNewDataSaved;
            // Clearing NewItem enables Add again and lets the preview fall back to the selected
            // item.
            NewItem = null;
        }
        #endregion Private/Protected methods
    }
}
