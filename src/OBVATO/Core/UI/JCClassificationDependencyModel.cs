/*
 * Row model for one classification item dependency, exposing the item it depends on and a choice
 * list taken from the parent collection model's flattened items for that item's definition. The
 * choice list is fetched lazily by definition Id and shared with the parent, and the row stays
 * read-only until the list is found.
 */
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
    public class JCClassificationDependencyModel : JCBaseModel
    {
        ClassificationItemDependency m_ClassificationItemDependency;
        JCClassificationItemDependenciesCollectionModel m_CollectionModel;

        //This list belongs to the Collection Parent
        ObservableCollection<ClassificationItem> m_FlatenedItems;

        //Constructor
        public JCClassificationDependencyModel(ClassificationItemDependency classificationItemLink, JCClassificationItemDependenciesCollectionModel collectionModel)
        {
            m_ClassificationItemDependency = classificationItemLink;
            m_CollectionModel = collectionModel;
        }

        /// <summary>
        /// Get the flattens items of the Definition
        /// </summary>
        public List<ClassificationItem> FlatenedItems
        {
            get
            {
                // TryGetValue leaves the field null on a miss, so the lookup repeats on each read
                // until the parent has an entry for the definition Id; IsReadOnly is raised
                // because it depends on this field.
                if (m_FlatenedItems == null && m_CollectionModel != null)
                {
                    m_CollectionModel.FlatenedItems.TryGetValue(m_ClassificationItemDependency.DependsOnItem.Definition.Id, out m_FlatenedItems);

                    NotifyPropertyChanged("IsReadOnly");
                }

                if (m_FlatenedItems == null)
                    return null;

                // ToList returns a new list, so callers cannot change the parent's collection
                // through it.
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
                return m_ClassificationItemDependency.DependsOnItem;
            }
            set
            {
                // Null values and items with the same Id are ignored; DependsOnItem is expected to
                // be set here, since its Id is read.
                if (value != null && m_ClassificationItemDependency.DependsOnItem.Id != value.Id)
                {
                    m_ClassificationItemDependency.DependsOnItem = value;
                    NotifyPropertyChanged("SelectedItem");
                }
            }
        }

        /// <summary>
        /// A Definition is Readonly if:
        /// - The flattened items are not loaded yet
        /// - The Definition is Deprecated
        /// </summary>
        public bool IsReadOnly
        {
            get
            {
                // Until the choice list is found the row is read-only; after that, only a
                // deprecated definition makes it read-only, and a missing DependsOnItem leaves it
                // editable.
                if (m_FlatenedItems != null)
                {
                    if (m_ClassificationItemDependency.DependsOnItem == null)
                        return false;

                    return m_ClassificationItemDependency.DependsOnItem.Definition.IsDeprecated;//Only if Deprecated
                }
                return true;
            }
        }
    }
}
