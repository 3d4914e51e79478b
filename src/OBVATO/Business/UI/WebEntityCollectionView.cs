/*
 * Shows a virtualized, web-loaded list of entities as a modal picker. The collection and its
 * filters are built from the API client and the list form, and the list has one read-only,
 * sortable name column. The toolbar's accept button is bound to OpenItemCommand. Confirming a
 * selection closes the container, and ShowDialog detaches the collection once the modal call
 * returns.
 */
using System.Collections.Generic;
using System.Linq;
using OBVATO.AuthenticationApi.Client;
using OBVATO.Core.UI;
using OBVATO.Utilities;
using OBVATO.WebApi.Client;

namespace OBVATO.Business.UI
{
    public class WebEntityCollectionView : WebVirtualizedObjectCollectionView<EntityViewModel>
    {
        public WebEntityCollectionView(AuthenticatioAPIClient api, ListForm listForm, JCContainerManager containerManager = null) : base(api, listForm, containerManager)
        {
        }

        /// <summary>
        /// Chains to the main constructor with a fresh, default ListForm.
        /// </summary>
        public WebEntityCollectionView(AuthenticatioAPIClient api, JCContainerManager containerManager = null) : this(api, new ListForm(), containerManager)
        {
        }

        public bool ShowDialog()
        {
            JCEmptyWindow window = new JCEmptyWindow()
            {
                JCIconPath = Singleton<JCCoreResource>.Instance.Dictionary["ListIcon"] as System.Windows.Style
            };

            // The result is stored first so that DetachCollection runs on every path before it is
            // returned.
            bool showModalResult = ContainerManager.ShowModal(window, GetWindowTitle(), ControlView, this);
            DetachCollection();
            return showModalResult;
        }

        protected override System.Collections.IList CreateCollection()
        {
            return new VirtualizedWebEntityCollection((API as AuthenticatioAPIClient), ListForm);
        }

        protected override ObservableItemCollection<FilterViewModel> CreateFilters()
        {
            // Filters come from the entities filter endpoint, scoped by the current list form.
            return new ObservableItemCollection<FilterViewModel>(ATList.GetFilters(API, "api/entities/filters", ListForm));
        }

        protected override int GetVirtualObjectId(EntityViewModel virtualObject)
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


        protected override void UpdatePreviewControl()
        {
            // This picker has no preview, so each update clears the preview control.
            SelectedItemPreviewControl = null;
        }


        protected override void BuildColumnDefinitions()
        {
            ColumnDefinitions.Add(new JCTextColumnDefinition(BUIStrings.TxtName, "Data.Name", false) { IsReadOnly = true, IsSortable = true });
        }

        protected override void BuildToolBar()
        {
            base.BuildToolBar();
            RightToolbarItems.Add(new JCStandardToolbarItemModel(Singleton<JCCoreResource>.Instance.Dictionary["ToolbarOkIconButton"] as System.Windows.Style, OpenItemCommand, OBVATO.Core.UI.UIStrings.TxtAcceptSelect));
        }

        protected override void OnCollectionRefreshed()
        {
            // The throttler collapses bursts of refreshes, and the lock keeps the count update
            // from overlapping other work on m_TaskSync.
            m_OnCollectionRefreshedThrottler.Queue(() =>
            {
                lock (m_TaskSync)
                {
                    // IsLoading is a counter, not a flag, so overlapping loads nest and loading
                    // shows until the last one ends.
                    IsLoading++;

                    // VirtualizedObjects can be null when a refresh runs, and then RealCount is
                    // left unchanged.
                    if (VirtualizedObjects != null)
                    {
                        RealCount = VirtualizedObjects.GetRealCount();
                    }

                    IsLoading--;
                }
            });
        }

        private string GetWindowTitle()
        {
            return BUIStrings.SelectEntity;
        }
    }
}
