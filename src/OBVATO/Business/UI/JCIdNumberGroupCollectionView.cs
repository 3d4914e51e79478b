/*
 * Collection view for ID number groups whose preview pane shows a descriptor list for the selected
 * group. The group list has one read-only Name column, is sorted by name once the collection is
 * attached, and opens as a non-modal window through ShowDialog. One descriptor view is created on
 * the first preview and then reused, with its collection swapped when a different group is
 * previewed.
 */
using OBVATO.Business.Model;
using OBVATO.Core.DataObjects;
using OBVATO.Business.Model.Ledger;
using OBVATO.Core.UI;
using OBVATO.Core.UI.Dialogs;
using OBVATO.Utilities;
using System.Collections.Generic;
using System.ComponentModel;
using OBVATO.Core.BusinessTools;
using System.Windows;

namespace OBVATO.Business.UI
{
    public class JCIdNumberGroupCollectionView : JCCollectionView
    {
        /// <summary>
        /// Cached preview view, created lazily by GetItemModel and never recreated afterwards.
        /// </summary>
        private JCIdNumberDescriptorCollectionView m_stringListModel;
        
        public JCIdNumberGroupCollectionView(IdNumberGroupCollectionModel groups)
            : base(groups)
        {
            ModelUniqueTag = "JCIdNumberGroupCollectionModel";

            ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.ListName, "Name") { Width = 0, IsReadOnly = true });

            PreviewModel.IsEditable = true;

            RightToolbarItems.Clear();
        }

        public override void AttachCollection()
        {
            base.AttachCollection();

            // The sort is added only when the base attach produced a view; without one the list
            // stays unsorted.
            if (CollectionView != null)
            {
                CollectionView.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
            }
        }

        public void ShowDialog()
        {
            var dialog = new JCEmptyWindow() { JCIconPath = Singleton<JCCoreResource>.Instance.Dictionary["IdNumberListIcon"] as Style };
                          
            ContainerManager.ShowNonModal(dialog, BUIStrings.GestionIdNumberDescriptorMenuTitle, ControlView, this);
        }

        private JCIdNumberDescriptorCollectionView GetItemModel(IdNumberDescriptorCollectionModel stringList)
        {
            if (m_stringListModel == null)
            {
                m_stringListModel = new JCIdNumberDescriptorCollectionView(Context, stringList);
            }
            else if (m_stringListModel.Collection != stringList)
            {
                // Reassigning only when the group differs avoids resetting the view when the same
                // group is previewed again.
                m_stringListModel.Collection = stringList;
            }

            return m_stringListModel;
        }

        public override FrameworkElement SelectedItemPreviewControl
        {
            get
            {
                if (PreviewModel.PreviewData is IdNumberDescriptorCollectionModel)
                {
                    m_SelectedItemPreviewControl = GetItemModel(PreviewModel.PreviewData as IdNumberDescriptorCollectionModel).ControlView;
                }
                else
                {
                    // Any other preview data clears the stored control, so the preview pane shows
                    // nothing.
                    m_SelectedItemPreviewControl = null;
                }

                return m_SelectedItemPreviewControl;
            }
        }

        protected override object GetId(object item)
        {
            // Items are cast directly, so the collection must hold only descriptor collection
            // models; any other type throws InvalidCastException.
            return ((IdNumberDescriptorCollectionModel)item).ObjectClassId;
        }

    }
}
