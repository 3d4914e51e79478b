/*
 * Presents the localizable string lists in a sorted, filterable grid and shows an editor for
 * whichever list is previewed. The preview property asks GetItemModel for a single
 * JCStringListModel. That model is created on first use and later retargeted by swapping its
 * Collection, so one editor instance serves every list. ShowDialog opens the whole view in a
 * non-modal window.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using OBVATO.Core;

namespace OBVATO.Business.UI
{
    public class JCListsCollectionModel : JCCollectionView
    {
        #region Champs privés

        /// <summary>
        /// Editor shared by every previewed list; null until the first preview, then kept and
        /// retargeted by GetItemModel.
        /// </summary>
        private JCStringListModel m_stringListModel;

        #endregion

        #region Constructeur

        public JCListsCollectionModel(System.Collections.ObjectModel.ObservableCollection<LocalizableStringList> stringLists)
            : base(stringLists)
        {
            ModelUniqueTag = "JCListsCollectionModel";
            ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.ListName, "Descriptor.DisplayName", true) { Width = 0d, IsReadOnly = true });
            PreviewModel.IsEditable = true;
            // Groups lists by a label: a descriptor flagged IsSystemOnly yields ListTypeSystem,
            // and any other descriptor yields ListTypeUser.
            JCFilter userListFilter = new JCDelegateFilter(UIStrings.ListTypes, x => x.CastTo<LocalizableStringList>().Descriptor.IsSystemOnly ? UIStrings.ListTypeSystem : UIStrings.ListTypeUser);
            CustomFilters.Add(userListFilter);
            RightToolbarItems.Clear();
        }

        #endregion

        #region Methodes

        public override void AttachCollection()
        {
            base.AttachCollection();
            // The base attach can leave CollectionView null, in which case no sort by display name
            // is applied.
            if (CollectionView != null)
            {
                CollectionView.SortDescriptions.Add(new SortDescription("Descriptor.DisplayName", ListSortDirection.Ascending));
            }
        }

        public void ShowDialog()
        {
            JCEmptyWindow window = new JCEmptyWindow { JCIconPath = Singleton<JCCoreResource>.Instance.Dictionary["ClassificationsIcon"] as Style};
            ContainerManager.ShowNonModal(window, UIStrings.GestionListsMenuTitle, ControlView, this);
        }

        #endregion

        #region Propriétés

        public override FrameworkElement SelectedItemPreviewControl
        {
            get
            {
                // Recomputed on each read: a previewed list gets the shared editor's control, and
                // any other preview data gives null.
                if (PreviewModel.PreviewData is LocalizableStringList)
                {
                    m_SelectedItemPreviewControl = GetItemModel(PreviewModel.PreviewData as LocalizableStringList).ControlView;
                }
                else
                {
                    m_SelectedItemPreviewControl = null;
                }

                return m_SelectedItemPreviewControl;
            }
        }

        private JCStringListModel GetItemModel(LocalizableStringList stringList)
        {
            if (m_stringListModel == null)
            {
                // The context is captured only here; later calls reuse this instance and change
                // just its Collection.
                m_stringListModel = new JCStringListModel(Context, stringList);
            }
            else if (m_stringListModel.Collection != stringList)
            {
                m_stringListModel.Collection = stringList;
            }
            return m_stringListModel;
        }

        #endregion

        protected override object GetId(object item)
        {
            return (item as LocalizableStringList).Descriptor.Id;
        }
    }
}
