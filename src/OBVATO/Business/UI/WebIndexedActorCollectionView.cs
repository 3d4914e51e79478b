/*
 * Lists actors from the web service in a virtualized grid and lets the user pick one in a modal
 * dialog. The base view calls back into this class for the parts that differ by object type: the
 * paged collection, the filter list, the URL under which filters are saved, the id of a row and
 * the grid columns. ShowDialog shows ControlView and detaches the collection once the dialog
 * returns.
 */
using System.Collections;
using System.Windows;
using AlvoBex.Client;
using OBVATO.Core.UI;
using OBVATO.Utilities;
using OBVATO.WebApi.Client;

namespace OBVATO.Business.UI
{
    /// <summary>
    /// Actor picker backed by the web service (the people of the firm's directory, loaded page by
    /// page), as WebIndexedMatterCollectionView is for matters; the dialog closes when the user
    /// accepts a selection.
    /// </summary>
    public class WebIndexedActorCollectionView : WebVirtualizedObjectCollectionView<IndexedActorViewModel>
    {
        public WebIndexedActorCollectionView(WebAPIClient api, ActorListForm listForm, JCContainerManager containerManager = null)
            : base(api, listForm, containerManager)
        {
        }

        public bool ShowDialog()
        {
            var modal = new JCEmptyWindow { JCIconPath = Singleton<JCCoreResource>.Instance.Dictionary["ActorsIcon"] as Style };
            // The title tells picking apart from browsing: with CloseOnSelect set, the dialog is a
            // selection.
            var result = ContainerManager.ShowModal(modal, CloseOnSelect ? UIStrings.ActorSelectionTitle : UIStrings.ActorsTitle, ControlView, this);
            // Runs after the modal returns, whatever its result, so the collection is detached on
            // accept and on cancel alike.
            DetachCollection();
            return result;
        }

        protected override string GetSaveFiltersURL()
        {
            return ATActor.c_ActorSaveFilterURL;
        }

        protected override IList CreateCollection()
        {
            // The collection gets the same list form the filters are read with; if API is not an
            // AlvoBexClient, the cast passes null.
            return new VirtualizedWebIndexedActorCollection(API as AlvoBexClient, ActorListForm);
        }

        protected override ObservableItemCollection<FilterViewModel> CreateFilters()
        {
            return new ObservableItemCollection<FilterViewModel>(ATList.GetFilters(API, ATActor.c_ActorFiltersURL, ActorListForm));
        }

        protected override int GetVirtualObjectId(IndexedActorViewModel virtualObject)
        {
            return virtualObject.Id;
        }

        protected override void UpdatePreviewControl()
        {
            // Actors have no preview, so the preview control is always cleared.
            SelectedItemPreviewControl = null;
        }

        protected override void BuildColumnDefinitions()
        {
            // Binding paths start at Data of each row item.
            ColumnDefinitions.Add(new JCTextColumnDefinition(BUIStrings.TxtName, "Data.DisplayName") { Width = 250, IsReadOnly = true, IsSortable = true });
            ColumnDefinitions.Add(new JCTextColumnDefinition(BUIStrings.TxtType, "Data.Type") { IsReadOnly = true, IsSortable = true, Converter = new JCEnumConverter() });
            ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.AddressAddress, "Data.Address") { Width = 250, IsReadOnly = true, IsSortable = true });
            ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.AddressCity, "Data.City") { IsReadOnly = true, IsSortable = true });
        }

        /// <summary>
        /// Null when the list form given to the constructor is not an ActorListForm.
        /// </summary>
        private ActorListForm ActorListForm
        {
            get { return ListForm as ActorListForm; }
        }
    }
}
