/*
 * Lets the user find and pick matters in a modal window backed by a web service. A virtualized
 * collection loads matter rows through the API client and the matter list form, filters come from
 * the matters filters endpoint, and the grid shows number, description and client or supplier.
 * Accepting a selection closes the container with true, and ShowDialog returns the modal result
 * after detaching the collection. On each collection refresh, a throttled task updates the real
 * row count and shows the active-filter toggle only if the service counts at least one active
 * matter. Actor multi-filters are filled by opening a nested actor picker.
 */
using System;
using OBVATO.Core.UI;
using System.Collections;
using AlvoBex.Client;
using OBVATO.WebApi.Client;
using OBVATO.Utilities;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using OBVATO.Core.UI.ControlsModels.ATFormsControlModel;
using OBVATO.Classes;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI.WORD;
using OBVATO.Utilities.CommonModels;
using OBVATO.Core.UI.Utilities;
using Newtonsoft.Json.Linq;
using OBVATO.ValriRio.Pdf;

namespace OBVATO.Business.UI
{
    public class WebIndexedMatterCollectionView : WebVirtualizedObjectCollectionView<IndexedMatterViewModel>
    {
        public WebIndexedMatterCollectionView(AlvoBexClient api, MatterListForm listForm, JCContainerManager containerManager = null)
                : base(api, listForm, containerManager)
        {
            // The view and the list form both start on All, so the first load is not restricted to
            // active matters.
            listForm.ActiveViewType = ActiveViewType = ActiveViewType.All;
        }

        public bool ShowDialog()
        {
            var modal = new JCEmptyWindow { JCIconPath = Singleton<JCCoreResource>.Instance.Dictionary["MatterIcon"] as System.Windows.Style };
            // The result is whatever the modal returns; ExecuteOpenItem closes the container with
            // true when items are selected.
            var result = ContainerManager.ShowModal(modal, GetWindowTitle(), ControlView, this);
            // The collection is detached once the dialog ends, whatever the result.
            DetachCollection();

            return result;
        }

        protected override string GetSaveFiltersURL()
        {
            return "api/9.0/matters/save-filters";
        }

        protected override IList CreateCollection()
        {
            // The API property is cast to the concrete client type; if it is another type, the
            // collection receives null.
            return new VirtualizedWebIndexedMatterCollection(this.API as AlvoBexClient, this.MatterListForm);
        }

        protected override ObservableItemCollection<FilterViewModel> CreateFilters()
        {
            return new ObservableItemCollection<FilterViewModel>(ATList.GetFilters(this.API, "api/9.0/matters/filters", this.MatterListForm));
        }

        protected override int GetVirtualObjectId(IndexedMatterViewModel virtualObject)
        {
            return virtualObject.Id;
        }

        protected override void ExecuteOpenItem(object parameter)
        {
            // With nothing selected, the command does nothing and the window stays open.
            if (SelectedItems.Any())
            {
                ContainerManager.CloseContainer(true);
            }
        }

        protected override void AddMultiFilterItem(MultiFilterViewModel filter)
        {
            // Only actor multi-filters are handled here; filters of other classes get no items
            // added.
            if (filter.EditableItemClassId == ClassIds.Get(typeof(Actor)))
            {
                var view = new WebIndexedActorCollectionView(API, new ActorListForm());
                view.InitializeFind();
                view.AllowSelectionMultiple = true;
                if (view.ShowDialog())
                {
                    foreach (IndexedActorViewModel indexedActorViewModel in view.GetSelectedVirtualObjects())
                    {
                        // Ids are stored as strings, with the display name as the label; for
                        // example, actor 42 becomes "42".
                        filter.Items.Add(new MultiFilterItemViewModel { Id = indexedActorViewModel.Id.ToString(), Name = indexedActorViewModel.DisplayName });
                    }
                }
            }
        }

        protected override void UpdatePreviewControl()
        {
            this.SelectedItemPreviewControl = null;
        }

        protected override void BuildColumnDefinitions()
        {
            ColumnDefinitions.Add(new JCTextColumnDefinition(BUIStrings.TxtNumber, "Data.Number") { IsReadOnly = true, IsSortable = true });
            ColumnDefinitions.Add(new JCTextColumnDefinition(BUIStrings.MatterDescription, "Data.Description") { Width = 300, IsReadOnly = true, IsSortable = true, Converter = new JCFlattenStringConverter() });
            ColumnDefinitions.Add(new JCTextColumnDefinition(BUIStrings.ClientSupplier, "Data.ClientName") { Width = 200, IsReadOnly = true, IsSortable = true });
        }

        protected override void BuildToolBar()
        {
            base.BuildToolBar();

            LeftToolbarItems.Add(new JCStandardToolbarItemModel(GetFilterActiveCommandButton(), null));
            RightToolbarItems.Add(new JCStandardToolbarItemModel(Singleton<JCCoreResource>.Instance.Dictionary["ToolbarOkIconButton"] as Style, OpenItemCommand, OBVATO.Core.UI.UIStrings.TxtAcceptSelect));
        }

        protected override void DoToggleFilterActive()
        {
            // Copies the toggled view type into the list form so that the next query uses it.
            MatterListForm.ActiveViewType = ActiveViewType;
        }

        protected override void OnCollectionRefreshed()
        {
            // Queued through the throttler rather than run inline, and the work runs while holding
            // m_TaskSync.
            m_OnCollectionRefreshedThrottler.Queue(() =>
            {
                lock (m_TaskSync)
                {
                    // IsLoading is a counter that is raised and lowered around the work, so
                    // overlapping loads keep it above zero until all of them finish.
                    ++IsLoading;
                    if (this.VirtualizedObjects != null)
                    {
                        this.RealCount = VirtualizedObjects.GetRealCount();
                    }
                    UpdateShowFilterActiveButton();
                    --IsLoading;
                }
            });
        }

        /// <summary>
        /// Determine si l'achalandage du bouton Filtre actif est visible ou non.
        /// </summary>
        private void UpdateShowFilterActiveButton()
        {
            // Works on a JSON copy of the list form so the real form is untouched; the copy asks
            // for active matters with every filter removed.
            var listFormObject = JObject.FromObject(this.MatterListForm);
            listFormObject["ActiveViewType"] = ActiveViewType.Active.ToString();
            listFormObject["Filter"] = null;
            listFormObject["Filters"] = null;
            
            // The toggle is visible only when the count is above zero; a count of zero hides it.
            if(ATList.GetListCount(this.API, "api/9.0/matters", listFormObject) > 0)
            {
                this.ToggleFilterActiveVisible = Visibility.Visible;
            }
            else
            {
                this.ToggleFilterActiveVisible = Visibility.Collapsed;
            }
        }

        #region Private properties

        private VirtualizedWebIndexedMatterCollection IndexedMatters
        {
            get { return this.Collection as VirtualizedWebIndexedMatterCollection; }
        }

        private MatterListForm MatterListForm
        {
            get { return this.ListForm as MatterListForm; }
        }

        #endregion

        private string GetWindowTitle()
        {
            return BUIStrings.FindAMatter;
        }
    }
}
