/*
 * Shows classification links grouped by definition name and supports adding new links per
 * definition. It keeps three derived views of the link collection model. Dummies holds the
 * obligatory or always-visible definitions that have no link yet. FlatenedItems is a cached
 * per-definition list of selectable items ordered by path. AvailableDefinitions holds the optional
 * definitions that can still be added. Dummies and AvailableDefinitions are recomputed on every
 * collection change and on attach, while FlatenedItems is built on first read and discarded only
 * on detach.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using OBVATO.Business.Model;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;
using OBVATO.Utilities;

using System.Windows.Data;

namespace OBVATO.Business.UI
{
    public class ClassificationItemLinkCollectionView : BusinessObjectCollectionView
    {
        /// <summary>
        /// Created empty on first access and then refilled in place by FillDummies, so bindings
        /// keep the same instance and see each update.
        /// </summary>
        private ObservableCollection<ClassificationDefLinkModel> m_Dummies;
        private Dictionary<int, ObservableCollection<ClassificationItemModel>> m_FlatenedItems;

        public ClassificationItemLinkCollectionView(ClassificationItemLinkCollectionModel classifications, Context context = null, JCContainerManager containerManager = null) :
            base(classifications, context, containerManager)
        {
        }

        // Dummies are ClassificationDefLinkModel automatically added because corresponding ClassificationDef is obligatory or alwaysVisible
        // and no ClassificationItemLink of same definition exists.
        public ObservableCollection<ClassificationDefLinkModel> Dummies
        {
            get
            {
                if (m_Dummies == null)
                {
                    m_Dummies = new ObservableCollection<ClassificationDefLinkModel>();
                }

                return m_Dummies;
            }
        }

        // gather a flat list of all visible classificationItems for the respective definition.
        // the returned dictionary maps classificationDef Id to flat item list
        public Dictionary<int, ObservableCollection<ClassificationItemModel>> FlatenedItems
        {
            get
            {
                if (m_FlatenedItems == null)
                {
                    // Built once and kept until DetachCollection, so definitions or items that
                    // change in between are not reflected here until the next detach.
                    m_FlatenedItems = new Dictionary<int, ObservableCollection<ClassificationItemModel>>();

                    if (Classifications.DefLinkCollection.Count > 0)
                    {
                        // flatten all sub-items (and Selectable ones only) and order by path value
                        foreach (ClassificationDefModel classDefModel in Classifications.DefLinkCollection.Select(x => x.ClassificationDef))
                        {
                            List<ClassificationItemModel> itemsForClassDef = new List<ClassificationItemModel>();
                            Dictionary<int, ClassificationItem> allItems = classDefModel.GetFlatDictionaryItems();
                            if (allItems.Count > 0)
                            {
                                // Only selectable items pass the filter, and they are sorted by
                                // PathValue before each one is wrapped in its own
                                // ClassificationItemModel.
                                itemsForClassDef.AddRange(allItems.Select(x => x.Value).Where(x => x.IsSelectable).OrderBy(x => x.PathValue).Select(x => new ClassificationItemModel(x)));
                            }

                            // Each definition gets an entry even when it has no selectable items,
                            // in which case the list is empty. Two definitions with the same Id
                            // would make Dictionary.Add throw.
                            m_FlatenedItems.Add(classDefModel.Id, new ObservableCollection<ClassificationItemModel>(itemsForClassDef));
                        }
                    }
                }

                return m_FlatenedItems;
            }
        }

        public List<ClassificationDefModel> AvailableDefinitions
        {
            get
            {
                if (Classifications != null)
                {
                    // Returns null, not an empty list, when there is no collection model.
                    return Classifications.DefLinkCollection.Where(x => IsAvailableDefinition(x.ClassificationDef)).Select(x => x.ClassificationDef).ToList();
                }

                return null;
            }
        }

        protected override void OnCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            base.OnCollectionChanged(sender, e);

            // Dummies are recomputed after the base handling, so adding or removing the only link
            // of an obligatory definition moves that definition out of or into the dummy list at
            // once.
            FillDummies();

            NotifyPropertyChanged("AvailableDefinitions");
        }

        protected override void ExecuteAddItem(object parameter)
        {
            ClassificationItem classItem = null;

            // A parameter of any other type leaves classDefId at zero, and then nothing is added.
            int classDefId = 0;
            // Usefull to add by ClassificationDefModel (on TitleClick)
            if (parameter != null && parameter is ClassificationDefModel)
            {
                classDefId = (parameter as ClassificationDefModel).Id;
            }
            // Usefull to add subItems to an existing ClassificationItem
            else if (parameter != null && parameter is ClassificationItemLinkModel)
            {
                classDefId = (parameter as ClassificationItemLinkModel).ClassificationDef.Id;
            }

            if (classDefId != 0)
            {
                classItem = new ClassificationItem(Context) { ClassificationDefId = classDefId };

                // The new link wraps an empty ClassificationItem of that definition and takes the
                // next rank from the collection model.
                ClassificationItemLinkModel classItemLinkModel = new ClassificationItemLinkModel(new ClassificationItemLink(Context) { ClassificationItem = classItem, Rank = Classifications.NextRank() });
                AddItem(classItemLinkModel);
            }
        }

        protected override bool CanExecuteAddItem(object parameter)
        {
            bool canAdd = true;
            if (parameter != null && parameter is ClassificationItemLinkModel)
            {
                // Only sub-item requests are restricted. Any other parameter, including a
                // definition model or null, is allowed here and then filtered by ExecuteAddItem.
                canAdd = CanAddSubItem((parameter as ClassificationItemLinkModel).ClassificationDef);
            }

            return canAdd;
        }

        protected override object GetId(object item)
        {
            ClassificationItemLinkModel model = item as ClassificationItemLinkModel;
            if (model != null)
            {
                return model.Id;
            }

            return 0;           // Return zero if no id property found
        }

        protected override string GetCollectionErrorMsg(int errorLvl = 0)
        {
            if (Classifications != null)
            {
                return Classifications.GetCollectionErrorMsg("  • ", errorLvl);
            }

            return null;
        }

        public override void DetachCollection()
        {
            base.DetachCollection();
            m_FlatenedItems = null;
        }

        public override void AttachCollection()
        {
            base.AttachCollection();

            // Update visual criteria
            if (Collection != null)
            {
                FillDummies();
            }

            // Manage grouping view
            if (CollectionView != null)
            {
                // DeferRefresh batches the clear and the add into a single refresh of the view.
                using (CollectionView.DeferRefresh())
                {
                    CollectionView.GroupDescriptions.Clear();
                    // Links are grouped by the value found at ClassificationDef.Name.Value on each
                    // link.
                    PropertyGroupDescription desc = new PropertyGroupDescription("ClassificationDef.Name.Value");
                    CollectionView.GroupDescriptions.Add(desc);
                }
            }

            NotifyPropertyChanged("AvailableDefinitions");
        }

        protected ClassificationItemLinkCollectionModel Classifications
        {
            get
            {
                return Collection as ClassificationItemLinkCollectionModel;
            }
        }

        //-- Private Methods --//

        private void FillDummies()
        {
            // A definition becomes a dummy only if it is obligatory or always visible and no link
            // in the collection uses it. For example, an obligatory definition with one existing
            // link is left out, and one with no links is added.
            Dummies.Clear();
            foreach (ClassificationDefLinkModel defLink in Classifications.DefLinkCollection)
            {
                if (defLink.ClassificationDef.IsObligatory || defLink.ClassificationDef.IsAlwaysVisible)
                {
                    // test is there is already an item of that definition
                    if (!Classifications.Any(x => x.ClassificationDef.Id == defLink.ClassificationDef.Id))
                    {
                        Dummies.Add(defLink);
                    }
                }
            }
        }

        private bool IsAvailableDefinition(ClassificationDefModel definition)
        {
            // Passing false means any existing link of the definition makes it unavailable,
            // whether or not it is unique. Deprecated, obligatory and always-visible definitions
            // are excluded too, and the definition must have at least one selectable item.
            return !DefinitionFilled(definition, false) &&
                   !definition.IsDeprecated && !definition.IsObligatory && !definition.IsAlwaysVisible &&
                   (FlatenedItems != null && FlatenedItems.ContainsKey(definition.Id) && FlatenedItems[definition.Id].Count > 0);
        }

        private bool DefinitionFilled(ClassificationDefModel definition, bool uniqueIsFilledOnly)
        {
            // With uniqueIsFilledOnly false, a definition counts as filled as soon as one link
            // uses it. With true, only a unique definition can count as filled, so a non-unique
            // definition always gets false.
            if (!uniqueIsFilledOnly || definition.IsUnique)
            {
                if (Classifications != null)
                {
                    return Classifications.Any(x => x.ClassificationDef.Id == definition.Id);
                }
            }

            return false;
        }

        private bool CanAddSubItem(ClassificationDefModel definition)
        {
            // For example, a unique definition that is already linked blocks sub-items, while a
            // non-unique one passes the first test. Unlike IsAvailableDefinition, an empty item
            // list is accepted here; the definition's key only has to exist.
            return !DefinitionFilled(definition, true) &&
                   !definition.IsDeprecated &&
                   (FlatenedItems != null && FlatenedItems.ContainsKey(definition.Id));
        }
    }
}
