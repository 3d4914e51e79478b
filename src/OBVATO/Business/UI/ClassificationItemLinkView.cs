/*
 * Wraps one classification link so it can be shown as an editable choice. The choice list comes
 * from the parent collection view's per-definition items, SelectedItemId writes the chosen id into
 * the link model, and IsReadOnly decides whether the choice may be changed. IsReadOnly reads the
 * list cached by FlatenedItems, so it reports true until FlatenedItems has been read once; this is
 * why that getter raises IsReadOnly after its lookup.
 */
using System.Collections.ObjectModel;
using System.Linq;

using OBVATO.Business.Model;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;
using OBVATO.Utilities;

namespace OBVATO.Business.UI
{
    public class ClassificationItemLinkView : JCBaseModel
    {
        private ClassificationItemLinkModel m_ClassificationItemLink;

        public ClassificationItemLinkView(ClassificationItemLinkModel itemLink, ClassificationItemLinkCollectionView collectionView)
        {
            m_ClassificationItemLink = itemLink;
            m_CollectionView = collectionView;
        }

        private ObservableCollection<ClassificationItemModel> m_FlatenedItems;
        private ClassificationItemLinkCollectionView m_CollectionView;

        // these items are feeding the combobox (actually are filtered, some selectable only)
        public System.Collections.Generic.List<ClassificationItemModel> FlatenedItems
        {
            get
            {
                // TryGetValue leaves m_FlatenedItems null when the definition has no entry, so the
                // lookup is retried on each read. Without a collection view, no lookup happens at
                // all.
                if (m_FlatenedItems == null && m_CollectionView != null)
                {
                    m_CollectionView.FlatenedItems.TryGetValue(m_ClassificationItemLink.ClassificationDef.Id, out m_FlatenedItems);
                    NotifyPropertyChanged("IsReadOnly");
                }

                if (m_FlatenedItems == null)
                {
                    return null;
                }
                // A new list is returned on every read, so changes to the returned list do not
                // reach the cached collection.
                return m_FlatenedItems.ToList();
            }
        }

        public int SelectedItemId
        {
            get { return m_ClassificationItemLink.ClassificationItemId; }
            set
            {
                if (m_ClassificationItemLink.ClassificationItemId != value)
                {
                    m_ClassificationItemLink.ClassificationItemId = value;
                    NotifyPropertyChanged("SelectedItemId");
                    // SelectedItem is notified as well, so bindings re-read the link's
                    // ClassificationItem after its id changes.
                    NotifyPropertyChanged("SelectedItem");
                }
            }
        }

        public ClassificationItemModel SelectedItem
        {
            get { return m_ClassificationItemLink.ClassificationItem; }
        }

        public bool IsReadOnly
        {
            get
            {
                // With no list there is nothing to choose from, so the choice is read-only. A link
                // without an item stays editable, and otherwise the link is read-only only when
                // its definition is deprecated.
                if (m_FlatenedItems == null)
                {
                    return true;
                }

                if (m_ClassificationItemLink.ClassificationItem == null)
                {
                    return false;
                }

                return m_ClassificationItemLink.ClassificationDef.IsDeprecated;
            }
        }
    }
}
