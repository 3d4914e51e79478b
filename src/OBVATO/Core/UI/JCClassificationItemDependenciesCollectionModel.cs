/*
 * Collection view model for the dependencies of one classification item, grouped in the view by
 * the name of the definition each dependency points to. It loads every classification definition
 * once and builds, per definition Id, a list of that definition's items in path order, which each
 * JCClassificationDependencyModel row reads for its choices. Add commands are allowed or refused
 * by definition rules checked against the current dependencies. Validation messages from all rows
 * are merged, with repeat counts.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Data;
using OBVATO.Utilities;
using OBVATO.Core.DataObjects;
using System.Windows;

namespace OBVATO.Core.UI
{
    public class JCClassificationItemDependenciesCollectionModel : JCBusinessObjectCollectionView<ClassificationItemDependency>
    {
        //used to keep the creation order
        Dictionary<int, ObservableCollection<ClassificationItem>> m_FlatenedItems;
        List<ClassificationDef> m_AvailableDefinitions;   //Keep this collection as a whole
        /// <summary>
        /// Its Id becomes ClassificationItemId on every dependency this model creates.
        /// </summary>
        ClassificationItem m_ClassificationFrom;

        public JCClassificationItemDependenciesCollectionModel(ObservableCollection<ClassificationItemDependency> collection, ClassificationItem ClassificationFrom, bool showSaveCancel = false, Context context = null)
            : base(collection, showSaveCancel, context, null, false) //no flattening
        {
            ModelUniqueTag = "JCClassificationItemDependenciesCollectionModel";
            m_ClassificationFrom = ClassificationFrom;
        }

        public override void DetachCollection()
        {
            base.DetachCollection();
            // The flattened lists are rebuilt on the next read after reattaching, while
            // AvailableDefinitions stays loaded.
            m_FlatenedItems = null;
        }

        public override void AttachCollection()
        {
            base.AttachCollection();
            if (CollectionView != null)
            {
                // DeferRefresh makes clearing and adding the group description cost a single
                // refresh; clearing first keeps a reattach from stacking a second grouping.
                using (CollectionView.DeferRefresh())
                {
                    CollectionView.GroupDescriptions.Clear();
                    //set the default grouping key "related definition" ...
                    CollectionView.GroupDescriptions.Add(new PropertyGroupDescription("DependsOnItem.Definition.Name.Value"));
                }
            }

            NotifyPropertyChanged("AvailableDefinitions");
        }

        protected override void OnCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            base.OnCollectionChanged(sender, e);
            // Raising AvailableDefinitions after any collection change lets bindings re-check
            // which definitions may still be added.
            NotifyPropertyChanged("AvailableDefinitions");
        }

        public override string Name
        {
            get
            {
                return UIStrings.ClassificationsTitle;
            }
        }

        public Dictionary<int, ObservableCollection<ClassificationItem>> FlatenedItems
        {
            get
            {
                // Every definition gets an entry, an empty collection if it has no items; items
                // come from GetFlatDictionaryItems and are ordered by PathValue.
                if(m_FlatenedItems == null)
                {
                    m_FlatenedItems = new Dictionary<int, ObservableCollection<ClassificationItem>>();

                    foreach (ClassificationDef aClassificationDef in AvailableDefinitions)
                    {
                        //flatten every classification item per - Definition
                        List<ClassificationItem> oList = new List<ClassificationItem>();
                        
                        if(aClassificationDef.Items.Count > 0)
                            oList.AddRange(aClassificationDef.Items.GetFlatDictionaryItems().ToList().Select(x => x.Value).OrderBy(x => x.PathValue));
                        
                        m_FlatenedItems.Add(aClassificationDef.Id, new ObservableCollection<ClassificationItem>(oList));
                    }
                }

                return m_FlatenedItems;
            }
        }

        public List<ClassificationDef> AvailableDefinitions
        {
            get
            {
                // Loaded from the Context on first read and kept for the model's lifetime;
                // DetachCollection does not reset it.
                if (m_AvailableDefinitions == null)
                {
                    ClassificationDefCollection oCollection = new ClassificationDefCollection(Context);
                    oCollection.Load();
                    m_AvailableDefinitions = oCollection.ToList();    
                }
                return m_AvailableDefinitions;
            }
        }

        public ClassificationItemDependencyCollection ClassificationItemDependencyCollection
        {
            get
            {
                // Null when Collection is not a ClassificationItemDependencyCollection, in which
                // case DefinitionFilled reports nothing as filled.
                return Collection as ClassificationItemDependencyCollection;
            }
        }

        protected override object CreateNewItem(object parameter)
        {
            ClassificationItem oClassificationItemNew = null;
            ClassificationItemDependency oClassificationItemDependency = null;

            // A definition parameter yields a dependency on a new blank item of that definition. A
            // dependency parameter yields a dependency on the first item of the same definition,
            // which requires that definition to have items. Any other parameter returns null.
            if (parameter != null && parameter is ClassificationDef)
            {
                oClassificationItemNew = new ClassificationItem(Context) { Definition = parameter as ClassificationDef };
                oClassificationItemDependency = new ClassificationItemDependency(Context) { ClassificationItemId = m_ClassificationFrom.Id, DependsOnItem = oClassificationItemNew };
            }
            else if(parameter != null && parameter is ClassificationItemDependency)
            {
                oClassificationItemNew = new ClassificationItem(Context) { Definition = (parameter as ClassificationItemDependency).DependsOnItem.Definition };
                oClassificationItemDependency = new ClassificationItemDependency(Context) { ClassificationItemId = m_ClassificationFrom.Id, DependsOnItem = oClassificationItemNew.Definition.Items.First() };
            }


            return oClassificationItemDependency;

        }

        protected override bool CanExecuteAddItem(object parameter)
        {
            bool bCanAdd = true;

            if ( parameter != null && parameter is ClassificationItemDependency)
            {
                // A dependency as parameter means another one for its definition; a definition
                // must be available, and any other parameter is always allowed.
                bCanAdd = CanAddSubItem((parameter as ClassificationItemDependency).DependsOnItem.Definition);           
            }
            else if (parameter != null && parameter is ClassificationDef)
            {
                bCanAdd = IsAvailableDefinition(parameter as ClassificationDef);
            }

            return bCanAdd;
        }

        private bool CanAddSubItem(ClassificationDef definition)        
        {
            // DefinitionFilled is called with uniqueIsFilledOnly true, so only a unique definition
            // that already has a dependency blocks another; the definition must also not be
            // deprecated and must be present in FlatenedItems.
            return  !DefinitionFilled(definition, true) && definition.IsDeprecated == false  
                    && FlatenedItems != null && FlatenedItems.ContainsKey(definition.Id);
        }

        private bool IsAvailableDefinition(ClassificationDef definition)
        {
            // Stricter than CanAddSubItem: any existing dependency on the definition blocks it,
            // obligatory and always-visible definitions are excluded, and the definition needs at
            // least one flattened item.
            return !DefinitionFilled(definition, false) && !definition.IsDeprecated &&   !definition.IsObligatory && !definition.IsAlwaysVisible
                   && FlatenedItems != null && FlatenedItems.ContainsKey(definition.Id) && FlatenedItems[definition.Id].Count > 0;
        }

       
        private bool DefinitionFilled(ClassificationDef definition, bool uniqueIsFilledOnly)
        {
            // Example: a non-unique definition with uniqueIsFilledOnly true returns false at once;
            // with false, it returns true when any dependency's DependsOnItem has the same
            // definition Id.
            if(!uniqueIsFilledOnly || definition.IsUnique)
            {
                if (ClassificationItemDependencyCollection != null)
                {
                    return ClassificationItemDependencyCollection.Any(x => x.DependsOnItem.Definition.Id == definition.Id);
                }
            }
            return false;
        }

        public override string GetCollectionErrorMsg(string separator,int errorLevel = 0)
        {
            string result = string.Empty;
            List<Tuple<string, int>> oMsgList = new List<Tuple<string, int>>();
            // Repeated messages are counted. For messages X, Y, X the list goes [X 1], then [X 1,
            // Y 1], then X is removed and re-added as [Y 1, X 2], so a repeated message moves to
            // the end.
            foreach (ClassificationItemDependency aCollItem in Collection)
            {
                foreach(string message in aCollItem.ValidationManager.GetMessages(errorLevel))
                {
                    Tuple<string, int> item = oMsgList.FirstOrDefault(x => x.Item1 == message);
                    if(item != null)
                    {
                        oMsgList.Remove(item);
                        oMsgList.Add(new Tuple<string, int>(message, item.Item2 + 1));
                    }
                    else
                    {
                        oMsgList.Add(new Tuple<string, int>(message, 1));
                    }
                }
            }

            if(oMsgList.Count > 0)
            {
                // Each entry is prefixed by the separator and the entries are joined with line
                // breaks, with a count in parentheses only when it is above one. The example gives
                // separator+"Y", a line break, then separator+"X (2)"; with no messages the result
                // is empty.
                result = separator + string.Join(Environment.NewLine + separator, oMsgList.Select(x => x.Item2 > 1 ? $"{x.Item1} ({x.Item2})" : x.Item1));
            }

            return result;            
        }

        protected override object GetId(object item)
        {
            // Items are identified by their Id.
            return (item as ClassificationItemDependency).Id;
        }
    }
}
