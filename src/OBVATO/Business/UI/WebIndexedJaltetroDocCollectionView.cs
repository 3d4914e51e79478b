/*
 * Shows a modal, virtualized list of indexed documents loaded from the documents API, so the user
 * can pick documents. When the list form targets exactly one matter, initialization looks up that
 * matter and shows its number, client name and description as the subtitle before base
 * initialization runs. Opening an item, or pressing the OK toolbar button, closes the container
 * with true only when something is selected. ShowDialog then detaches the collection and returns
 * the modal result. No preview is shown.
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
using OBVATO.Classes;

namespace OBVATO.Business.UI
{
    public class WebIndexedJaltetroDocCollectionView : WebVirtualizedObjectCollectionView<IndexedJaltetroDocViewModel>
    {
        /// <summary>
        /// The AlvoBexClient becomes the base API, and later code casts API back to AlvoBexClient.
        /// </summary>
        public WebIndexedJaltetroDocCollectionView(AlvoBexClient api, JaltetroDocListForm listForm, JCContainerManager containerManager = null)
            : base(api, listForm, containerManager)
        {
        }


        public bool ShowDialog()
        {
            var window = new JCEmptyWindow { JCIconPath = Singleton<JCCoreResource>.Instance.Dictionary["DocumentsIcon"] as System.Windows.Style };

            var result = ContainerManager.ShowModal(window, GetWindowTitle(), ControlView, this);

            DetachCollection();

            return result;
        }

        protected override string GetSaveFiltersURL()
        {
            return "api/documents/save-filters";
        }

        protected override void DoInitialize(VirtualizedDatacontractCollection<IndexedJaltetroDocViewModel> virtualizedObjects, string selectedFilters, string searchString)
        {
            // The subtitle is set only for a matter-class form with exactly one object id.
            if (JaltetroDocListForm != null && JaltetroDocListForm.ClassId == ClassIds.Get(typeof(Core.DataObjects.Matter)) && JaltetroDocListForm.ObjectIds != null && JaltetroDocListForm.ObjectIds.Count() == 1)
            {
                var matterDetail = ATMatter.GetMatterDetails(API as AlvoBexClient, JaltetroDocListForm.ObjectIds.First());
                // If no matter details are returned, the subtitle is left unchanged.
                if (matterDetail != null)
                {
                    // The subtitle is formatted as "number - client name - description".
                    SubTitle = matterDetail.Number + " - " + matterDetail.ClientName + " - " + matterDetail.Description;
                }
            }

            // The base initialization runs after the subtitle is set.
            base.DoInitialize(virtualizedObjects, selectedFilters, searchString);
        }

        protected override IList CreateCollection()
        {
            return new VirtualizedWebIndexedJaltetroDocCollection(API as AlvoBexClient, JaltetroDocListForm);
        }

        protected override ObservableItemCollection<FilterViewModel> CreateFilters()
        {
             return new ObservableItemCollection<FilterViewModel>(ATList.GetFilters(API, "api/documents/indexed/filters", JaltetroDocListForm));
        }

        protected override int GetVirtualObjectId(IndexedJaltetroDocViewModel virtualObject)
        {
            // Each document's own Id serves as its virtual id.
            return virtualObject.Id;
        }

        protected override void ExecuteOpenItem(object parameter)
        {
            // With nothing selected, opening does nothing. Otherwise the container is closed with
            // true.
            if (SelectedItems.Any())
                ContainerManager.CloseContainer(true);
        }

        protected override void UpdatePreviewControl()
        {
            // This view never shows a preview.
            SelectedItemPreviewControl = null;
        }

        protected override void BuildColumnDefinitions()
        {
            ColumnDefinitions.Add(new JCTextColumnDefinition(BUIStrings.DocumentsFileName, "Data.Name") { IsReadOnly = true, IsSortable = true });
            ColumnDefinitions.Add(new JCTextColumnDefinition(BUIStrings.DocumentsDateModified, "Data.ModifiedDate") { IsReadOnly = true, IsSortable = true });
            ColumnDefinitions.Add(new JCTextColumnDefinition(BUIStrings.DocumentsUserDefinedDate, "Data.ReferenceDate") { IsReadOnly = true, IsSortable = true });
            // File sizes are displayed through a file size converter.
            ColumnDefinitions.Add(new JCTextColumnDefinition(BUIStrings.DocumentsSize, "Data.Size") { IsReadOnly = true, IsSortable = true, Converter = new JCFileSizeConverter() });
        }

        protected override void BuildToolBar()
        {
            base.BuildToolBar();

            // The OK button uses the same OpenItemCommand as opening an item.
            RightToolbarItems.Add(new JCStandardToolbarItemModel(Singleton<JCCoreResource>.Instance.Dictionary["ToolbarOkIconButton"] as System.Windows.Style, OpenItemCommand, UIStrings.TxtAcceptSelect));
        }

        private VirtualizedWebIndexedJaltetroDocCollection IndexedJaltetroDocs
        {
            get
            {
                return Collection as VirtualizedWebIndexedJaltetroDocCollection;
            }
        }

        /// <summary>
        /// This is null for any other form type, and DoInitialize checks for that.
        /// </summary>
        private JaltetroDocListForm JaltetroDocListForm
        {
            get
            {
                return ListForm as JaltetroDocListForm;
            }
        }

        private string GetWindowTitle()
        {
            return BUIStrings.SelectJaltetroDoc;
        }
    }
}
