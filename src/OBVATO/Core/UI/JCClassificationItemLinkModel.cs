using OBVATO.Core.DataObjects;
using OBVATO.Utilities;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using OBVATO.Core.BusinessTools;
using System.Windows;

namespace OBVATO.Core.UI
{
    /// <summary>
    /// Search column with no binding path. The converter supplies the filter.
    /// </summary>
    public class JCSearchColumnDefinition : JCColumnDefinition
    {
        public JCSearchColumnDefinition(string name, IJCSearchFilterConverter converter)
            :base(name, null, ColumnType.Search, true, false, converter, null)
        { }
    }

    /// <summary>
    /// Model used by JCClassificationItemLinkCollectionModel.
    /// Automatically handles the Definitions logic
    /// </summary>
    public class JCClassificationItemLinkModel : JCBaseModel
    {
        ClassificationItemLink m_ClassificationItemLink;
        JCClassificationItemLinkCollectionModel m_CollectionModel;

        //This list belongs to the Collection Parent
        ObservableCollection<ClassificationItem> m_FlatenedItems;

        //Constructor
        public JCClassificationItemLinkModel(ClassificationItemLink classificationItemLink, JCClassificationItemLinkCollectionModel collectionModel)
        {
            m_ClassificationItemLink = classificationItemLink;
            m_CollectionModel = collectionModel;
        }

        /// <summary>
        /// Get the flattens items of the Definition
        /// </summary>
        public List<ClassificationItem> FlatenedItems
        {
            get
            {
                if (m_FlatenedItems == null && m_CollectionModel != null && m_ClassificationItemLink.ClassificationItem != null)
                {
                    // TryGetValue leaves the field null when the definition is missing, so the
                    // lookup is tried again on the next read.
                    m_CollectionModel.FlatenedItems.TryGetValue(m_ClassificationItemLink.ClassificationItem.Definition.Id, out m_FlatenedItems);

                    // IsReadOnly depends on whether the list is loaded, so it is re-raised once
                    // the lookup has run.
                    NotifyPropertyChanged("IsReadOnly");
                }

                if (m_FlatenedItems == null)
                    return null;

                // A copy is returned so that the view cannot change the parent's list.
                return m_FlatenedItems.ToList();
            }
        }

        /// <summary>
        /// Get Or Set the selectedItem out of the Definitions
        /// </summary>
        public ClassificationItem SelectedItem
        {
            get
            {
                return m_ClassificationItemLink.ClassificationItem;
            }
            set
            {
                // Null is ignored, and choosing the same item by Id raises no change.
                if(value != null && (m_ClassificationItemLink.ClassificationItem == null || m_ClassificationItemLink.ClassificationItem.Id != value.Id))
                {
                    m_ClassificationItemLink.ClassificationItem = value;
                    NotifyPropertyChanged("SelectedItem");
                }
            }
        }
     
        /// <summary>
        /// A Definition is Readonly if:
        /// - Collection is ReadOnly, 
        /// - The flattened items are not loaded yet
        /// - The Definition is Deprecated
        /// </summary>
        public bool IsReadOnly
        {
            get
            {
                // A read-only collection makes every row read-only, whatever state its items are
                // in.
                if (m_CollectionModel != null && m_CollectionModel.IsReadOnly)
                    return true;

                if (m_FlatenedItems != null)
                {
                    if (m_ClassificationItemLink.ClassificationItem == null)
                        return false;

                    return m_ClassificationItemLink.ClassificationItem.Definition.IsDeprecated;//Only if Deprecated
                }
                return true;
            }
        }
    }
}
