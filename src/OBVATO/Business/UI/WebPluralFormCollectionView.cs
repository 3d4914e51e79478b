/*
 * Lists plural forms in a virtualized, filterable grid and lets the user add, edit, delete or pick
 * them. Rows come from VirtualizedWebPluralFormCollection, and filters come from
 * ATList.GetFilters. Selecting a row, or starting a new item, swaps the preview pane to a single
 * shared WebPluralFormEditView loaded with that item. When CloseOnSelect is set, the toolbar
 * offers only an accept button, which closes the dialog with true once something is selected.
 * Otherwise it offers add and delete buttons. ShowDialog detaches the collection after the modal
 * returns, whatever its result.
 */
using OBVATO.Core.UI;
using OBVATO.WebApi.Client;
using OBVATO.Utilities;
using AlvoBex.Client;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System;
using OBVATO.Business.UI.ValriRio;

namespace OBVATO.Business.UI
{
    public class WebPluralFormCollectionView : WebVirtualizedObjectCollectionView<PluralFormViewModel>
    {
        /// <summary>
        /// Created on first use and reused for every selection, so its OnDataSaved handler is
        /// attached once.
        /// </summary>
        private WebPluralFormEditView m_EditView;

        private ICommand m_AddItemCommand;
        private ICommand m_DeleteItemCommand;

        public WebPluralFormCollectionView(AlvoBexClient api, ListForm listForm, JCContainerManager containerManager = null):base(api, listForm, containerManager)
        {
        }

        public bool ShowDialog()
        {
            JCEmptyWindow window = new JCEmptyWindow();
            window.JCIconPath = (Singleton<JCCoreResource>.Instance.Dictionary["ValriRioumentIcon"] as Style);
            bool result = ContainerManager.ShowModal(window, GetWindowTitle(), this.ControlView, this);
            // Detached after the modal closes, whether it was accepted or not.
            DetachCollection();
            return result;
        }

        public ICommand AddItemCommand
        {
            get
            {
                if (m_AddItemCommand == null)
                {
                    m_AddItemCommand = new RelayCommand(ExecuteAddItem, CanExecuteAddItem);
                }
                return m_AddItemCommand;
            }
        }

        public ICommand DeleteItemCommand
        {
            get
            {
                if (this.m_DeleteItemCommand == null)
                {
                    m_DeleteItemCommand = new RelayCommand(ExecuteDeleteItem, CanExecuteDeleteItem);
                }
                return m_DeleteItemCommand;
            }
        }

        protected override IList CreateCollection()
        {
            return new VirtualizedWebPluralFormCollection((API as AlvoBexClient), ListForm);
        }

        protected override ObservableItemCollection<FilterViewModel> CreateFilters()
        {
            // Filters are fetched from the plural-forms filter endpoint for the current ListForm.
            return new ObservableItemCollection<FilterViewModel>(ATList.GetFilters(API, "api/pluralforms/filters", ListForm));
        }

        protected override int GetVirtualObjectId(PluralFormViewModel virtualObject)
        {
            // The row's Id serves as the identity of each virtual object.
            return virtualObject.Id;
        }

        /// <summary>
        /// Only closes the dialog with true when at least one item is selected; with no selection
        /// the command does nothing.
        /// </summary>
        protected override void ExecuteOpenItem(object parameter)
        {
            if (SelectedItems.Any())
            {
                ContainerManager.CloseContainer(true);
            }
        }

        protected override void UpdatePreviewControl()
        {
            // The preview is rebuilt on every update and becomes null when neither a selection nor
            // a new item applies.
            SelectedItemPreviewControl = GetEditControl();
        }

        protected override void BuildColumnDefinitions()
        {
            ColumnDefinitions.Add(new JCTextColumnDefinition(JDUIStrings.CtrlMasculinSingular, "Data.MasculineSingular") { IsReadOnly = true, IsSortable = true });
            ColumnDefinitions.Add(new JCTextColumnDefinition(JDUIStrings.CtrlMasculinePlural, "Data.MasculinePlural") { IsReadOnly = true, IsSortable = true });
            ColumnDefinitions.Add(new JCTextColumnDefinition(JDUIStrings.CtrlFeminineSingular, "Data.FeminineSingular") { IsReadOnly = true, IsSortable = true });
            ColumnDefinitions.Add(new JCTextColumnDefinition(JDUIStrings.CtrlFemininePlural, "Data.FemininePlural") { IsReadOnly = true, IsSortable = true });
            ColumnDefinitions.Add(new JCTextColumnDefinition(JDUIStrings.CtrlOther, "Data.ExtraKey") { IsReadOnly = true, IsSortable = true });
        }

        protected override void BuildToolBar()
        {
            base.BuildToolBar();
            // In selection mode, only the accept button is added and the method returns early; add
            // and delete appear only outside that mode.
            if (CloseOnSelect)
            {
                RightToolbarItems.Add(new JCStandardToolbarItemModel(Singleton<JCCoreResource>.Instance.Dictionary["ToolbarOkIconButton"] as Style, this.OpenItemCommand, UIStrings.TxtAcceptSelect, null));
                return;
            }
            else
            {
                RightToolbarItems.Add(new JCStandardToolbarItemModel(Singleton<JCCoreResource>.Instance.Dictionary["AddButton"] as Style, this.AddItemCommand, UIStrings.AddItemCommand, null));
                RightToolbarItems.Add(new JCStandardToolbarItemModel(Singleton<JCCoreResource>.Instance.Dictionary["DeleteButton"] as Style, this.DeleteItemCommand, UIStrings.RemoveItemCommand, null));
            }

        }

        protected override void OnCollectionRefreshed()
        {
            // Work is queued through the throttler, and IsLoading is raised and lowered under
            // m_TaskSync, so overlapping refreshes keep the loading state counted; RealCount is
            // updated only when VirtualizedObjects exists.
            this.m_OnCollectionRefreshedThrottler.Queue(() => 
            {
                lock (m_TaskSync)
                {
                    this.IsLoading++;

                    if (VirtualizedObjects != null)
                    {
                        this.RealCount = this.VirtualizedObjects.GetRealCount();
                    }
                    this.IsLoading--;
                }
            });
        }

        private string GetWindowTitle()
        {
            return JDUIStrings.DlglAccordTitle;
        }

        private FrameworkElement GetEditControl()
        {
            //Select Existing One
            if (NewItem == null)
            {
                PluralFormViewModel selected = GetSelectedVirtualObject();
                if (selected != null)
                {
                    WebPluralFormEditView childView = GetEditView();
                    childView.LoadData(selected.Id);
                    return childView.ControlView;
                }
            }
            else
            {
                // A NewItem of another type matches neither branch, so null is returned and the
                // preview is cleared.
                var newPluralForm = NewItem as PluralFormViewModel;
                if (newPluralForm != null)
                {
                    WebPluralFormEditView childView = GetEditView();
                    childView.NewData(newPluralForm);
                    return childView.ControlView;
                }
            }
            return null;
        }

        private WebPluralFormEditView GetEditView()
        {
            if (m_EditView == null)
            {
                m_EditView = new WebPluralFormEditView(API as AlvoBexClient);
                // The handler clears NewItem once the edit view reports a save, which re-enables
                // the Add command.
                m_EditView.OnDataSaved += onNewDataSaved;
            }
            return m_EditView;
        }

        private void onNewDataSaved(object sender, EventArgs e)
        {
            NewItem = null;
        }

        private bool CanExecuteAddItem(object param)
        {
            // Only one unsaved new item may exist at a time.
            return NewItem == null;
        }

        private void ExecuteAddItem(object param)
        {
            NewItem = new PluralFormViewModel();
        }

        private bool CanExecuteDeleteItem(object param)
        {
            // Delete is available either with a selection or with a pending new item.
            return (SelectedItems != null && SelectedItems.Any()) || NewItem != null;
        }

        private void ExecuteDeleteItem(object param)
        {
            // A pending new item is discarded locally, without a server call, even when rows are
            // also selected; for example, one new item plus two selected rows removes only the new
            // item.
            if (NewItem != null)
            {
                NewItem = null;
            }
            else if (SelectedItems != null && SelectedItems.Any())
            {
                // Each selected id is deleted by its own call; if one throws, earlier deletions
                // stay done and UpdateFilter is skipped.
                foreach (int id in GetSelectedIds())
                {
                    ATDocGenerator.DeletePluralForm(API as AlvoBexClient, id);
                }
                // Refreshes the list so that the deleted rows disappear.
                UpdateFilter();
            }
        }
    }
}
