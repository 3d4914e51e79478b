using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Data;
using OBVATO.Utilities;
using System;

namespace OBVATO.Core.UI
{
    /// <summary>
    /// ViewModel for a Classification collection
    /// </summary>
    public class JCClassificationItemLinkCollectionModel : JCBusinessObjectCollectionView<ClassificationItemLink>
    {
        private bool m_IsReadOnly;
        private ObservableCollection<ClassificationDefLink> m_Dummies;
        private Dictionary<int, ObservableCollection<ClassificationItem>> m_FlatenedItems;

        /// <summary>
        /// Initializes a new instance of the <see cref="JCClassificationItemLinkCollectionModel"/> class.
        /// </summary>
        /// <param name="collection">The collection.</param>
        /// <param name="context">The context.</param>
        public JCClassificationItemLinkCollectionModel(ObservableCollection<ClassificationItemLink> collection, bool showSaveCancel = false, Context context = null)
            : base(collection, showSaveCancel, context, null, false)
        {
            ModelUniqueTag = "JCClassificationItemLinkCollectionModel";
        }

        /// <summary>
        /// Performs clean-up operations before detaching from the collection and collection changed handler.
        /// </summary>
        public override void DetachCollection()
        {
            base.DetachCollection();
            // The flattened item cache depends on the definition links, so it is cleared with them
            // and rebuilt on next access.
            m_FlatenedItems = null;

            if (ClassificationItemLinkCollection != null)
            {
                ClassificationItemLinkCollection.DefLinkCollection = null;
            }
        }

        /// <summary>
        /// Attaches the collection.
        /// </summary>
        public override void AttachCollection()
        {
            base.AttachCollection();

            if (Collection != null)
            {
                // Dummies are filled only when a collection is present, since FillDummies reads
                // the definition links.
                FillDummies();
            }

            if (CollectionView != null)
            {
                // DeferRefresh groups the clear and add into a single view refresh; grouping is by
                // definition name.
                using (CollectionView.DeferRefresh())
                {
                    CollectionView.GroupDescriptions.Clear();
                    CollectionView.GroupDescriptions.Add(new PropertyGroupDescription("ClassificationItem.Definition.Name.Value"));
                }
            }

            NotifyPropertyChanged("AvailableDefinitions");
        }

        private void Classifications_DataObjectChanged(object sender, DataObjectChangedEventArgs e)
        {
            if (e.Data is ClassificationDef || e.Data is ClassificationItem)
            {
                // The collection is detached and reattached around the refresh, so caches and
                // dummies are rebuilt from the refreshed items and definitions.
                DetachCollection();

                if (ClassificationItemLinkCollection != null)
                {
                    foreach (var link in ClassificationItemLinkCollection)
                    {
                        // A change that matches the item refreshes the item; otherwise one that
                        // matches the item's definition refreshes the definition.
                        if (e.Data.ClassId == link.ClassificationItem.ClassId && e.Data.Id == link.ClassificationItem.Id)
                        {
                            link.ClassificationItem.Refresh();
                        }
                        else if (e.Data.ClassId == link.ClassificationItem.Definition.ClassId && e.Data.Id == link.ClassificationItem.Definition.Id)
                        {
                            link.ClassificationItem.Definition.Refresh();
                        }
                    }
                }

                AttachCollection();
            }
        }

        /// <summary>
        /// Occurs when [collection changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The e.</param>
        protected override void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            base.OnCollectionChanged(sender, e);
            // Every add or removal can fill or empty a mandatory category, so dummies and addable
            // definitions are recomputed.
            FillDummies();
            NotifyPropertyChanged("AvailableDefinitions");
        }

        #region Public Properties

        /// <summary>
        /// Get or sets whether this instance is read only or not.
        /// </summary>
        public bool IsReadOnly
        {
            get { return m_IsReadOnly; }
            set
            {
                if (m_IsReadOnly != value)
                {
                    m_IsReadOnly = value;
                    NotifyPropertyChanged("IsReadOnly");
                }
            }
        }

        /// <summary>
        /// Gets the name of the attribute.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        public override string Name
        {
            get
            {
                return UIStrings.ClassificationsTitle;
            }
        }

        public ObservableCollection<ClassificationDefLink> Dummies
        {
            get 
            {
                if (m_Dummies == null)
                {
                    m_Dummies = new ObservableCollection<ClassificationDefLink>();
                }

                return m_Dummies;
            }
        }

        public Dictionary<int, ObservableCollection<ClassificationItem>> FlatenedItems
        {
            get 
            {
                if (m_FlatenedItems == null)
                {
                    m_FlatenedItems = new Dictionary<int, ObservableCollection<ClassificationItem>>();

                    // Accessing this requires DefLinkCollection to be non-null; with no definition
                    // links the map stays empty.
                    if (ClassificationItemLinkCollection.DefLinkCollection.Count > 0)
                    {
                        var ids = Context.CurrentProfileIds;

                        foreach (var def in ClassificationItemLinkCollection.DefLinkCollection.Select(x => x.Definition))
                        {
                            var list = new List<ClassificationItem>();
                            if (def.Items.Count > 0)
                            {
                                // Only selectable items the current profiles may use are kept,
                                // ordered by PathValue so nested values list by their full path.
                                list.AddRange(def.Items.GetFlatDictionaryItems().Select(x=>x.Value).Where(x => x.IsSelectable && x.HasPermission(ids)).OrderBy(x=>x.PathValue));
                            }

                            // Each definition gets an entry, possibly empty; Add throws if two
                            // definition links share one definition Id.
                            m_FlatenedItems.Add(def.Id, new ObservableCollection<ClassificationItem>(list));
                        }
                    }
                }

                return m_FlatenedItems;
            }
        }

        public List<ClassificationDef> AvailableDefinitions
        {
            get 
            {
                if (ClassificationItemLinkCollection != null)
                {
                   // A definition is addable when IsAvailableDefinition holds; null is returned
                   // rather than an empty list when no link collection exists.
                   return ClassificationItemLinkCollection.DefLinkCollection.Where(x => IsAvailableDefinition(x.Definition)).Select(x => x.Definition).ToList();
                }
                return null;
            }
        }
        #endregion

        #region Overridden Methods

        /// <summary>
        /// Creates the new item.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        /// <returns></returns>
        protected override object CreateNewItem(object parameter)
        {
            ClassificationItem item = null;
            ClassificationItemLink link = null;
            
            if (parameter != null && parameter is ClassificationDef)
            {
                item = new ClassificationItem(Context) { Definition = parameter as ClassificationDef };
                // A new link always takes the next rank from the collection; another parameter
                // type yields null.
                link = new ClassificationItemLink(Context) { ClassificationItem = item, Rank = ClassificationItemLinkCollection.NextRank() };
            }
            else if (parameter != null && parameter is ClassificationItemLink)
            {
                // Passing an existing link adds another value under that link's definition.
                item = new ClassificationItem(Context) { Definition = (parameter as ClassificationItemLink).ClassificationItem.Definition };
                link = new ClassificationItemLink(Context) { ClassificationItem = item, Rank = ClassificationItemLinkCollection.NextRank() };
            }

            return link;
        }

        /// <summary>
        /// Determines whether this instance [can execute add item] the specified parameter.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        /// <returns>
        ///   <c>true</c> if this instance [can execute add item] the specified parameter; otherwise, <c>false</c>.
        /// </returns>
        protected override bool CanExecuteAddItem(object parameter)
        {
            bool retVal = true;

            // Adding under an existing link is checked against uniqueness and usable items; any
            // other parameter is always allowed.
            if (parameter != null && parameter is ClassificationItemLink)
            {
                retVal = CanAddSubItem((parameter as ClassificationItemLink).ClassificationItem.Definition);
            }

            return retVal;
        }

        /// <summary>
        /// Determines whether this instance can add a sub item for the specified classification defintion.
        /// </summary>
        /// <param name="definition">The definition.</param>
        /// <returns>
        ///   <c>true</c> if this instance can add a sub item for the specified classification defintion; otherwise, <c>false</c>.
        /// </returns>
        private bool CanAddSubItem(ClassificationDef definition)
        {
            // A further value may be added only if the definition is not unique-and-filled, not
            // deprecated, and has a flattened item list.
            return !DefinitionFilled(definition, true) && !definition.IsDeprecated && FlatenedItems!=null && FlatenedItems.ContainsKey(definition.Id);
        }

        /// <summary>
        /// Determines whether this instance [is available definition] the specified definition.
        /// </summary>
        /// <param name="definition">The definition.</param>
        /// <returns>
        ///   <c>true</c> if this instance [is available definition] the specified definition; otherwise, <c>false</c>.
        /// </returns>
        private bool IsAvailableDefinition(ClassificationDef definition)
        {
            //true if definition is not filled,
            //not obligatory,
            //not always visible,
            //has modifiable items
            return !DefinitionFilled(definition, false) && !definition.IsDeprecated && !definition.IsObligatory && !definition.IsAlwaysVisible && FlatenedItems != null && FlatenedItems.ContainsKey(definition.Id) && FlatenedItems[definition.Id].Count > 0;
        }

        private bool DefinitionFilled(ClassificationDef definition, bool uniqueIsFilledOnly)
        {
            // With uniqueIsFilledOnly set, only unique definitions can count as filled; a
            // non-unique one always stays open to more values.
            if ((uniqueIsFilledOnly && !definition.IsUnique) || (ClassificationItemLinkCollection == null))
            {
                return false;
            }
            return ClassificationItemLinkCollection.Any(x => x.ClassificationItem.Definition.Id == definition.Id);
        }



        /// <summary>
        /// Gets a string that is empty if there are no errors or contains all error messages in correct culture, each message separated by a new line.
        /// </summary>
        /// <param name="separator">The line separator.</param>
        /// <param name="errorLevel"> The error level [0-5]. 0 (DEBUG) as default.</param>
        /// <returns></returns>
        public override string GetCollectionErrorMsg(string separator, int errorLevel = 0)
        {
            var theErrors = string.Empty;
            var messages = new List<Tuple<string, int>>();

            foreach (ClassificationItemLink bo in Collection)
            {
                foreach (var message in bo.ValidationManager.GetMessages(errorLevel))
                {
                    // Identical messages merge into one entry with a count; e.g. the same message
                    // from 3 links becomes "text (3)".
                    var tuple = messages.FirstOrDefault(x => x.Item1 == message);
                    if (tuple != null)
                    {
                        // The merged entry is removed and re-added, so it moves to the end of the
                        // list.
                        messages.Remove(tuple);
                        messages.Add(new Tuple<string, int>(message, tuple.Item2+1));
                    }
                    else
                    {
                        messages.Add(new Tuple<string, int>(message, 1));
                    }
                }
            }

            foreach (ClassificationDefLink bo in ClassificationItemLinkCollection.DefLinkCollection)
            {
                foreach (var message in bo.ValidationManager.GetMessages(errorLevel))
                {
                    var tuple = messages.FirstOrDefault(x => x.Item1 == message);
                    if (tuple != null)
                    {
                        messages.Remove(tuple);
                        messages.Add(new Tuple<string, int>(message, tuple.Item2 + 1));
                    }
                    else
                    {
                        messages.Add(new Tuple<string, int>(message, 1));
                    }
                }
            }

            if (messages.Count > 0)
                theErrors = separator + string.Join(Environment.NewLine + separator, messages.Select(x => x.Item2 > 1 ? string.Format("{0} ({1})", x.Item1, x.Item2) : x.Item1));

            return theErrors;
        }


        /// <summary>
        /// Fills the dummies.
        /// </summary>
        private void FillDummies()
        {
            Dummies.Clear();

            foreach (var defLink in ClassificationItemLinkCollection.DefLinkCollection)
            {
                // A dummy placeholder is shown for each mandatory or always-visible definition
                // that has no linked item yet.
                if (defLink.Definition.IsObligatory || defLink.Definition.IsAlwaysVisible)
                {
                    // Matches on ClassificationDefId, whereas DefinitionFilled compares
                    // Definition.Id.
                    if (!ClassificationItemLinkCollection.Any(x => x.ClassificationItem.ClassificationDefId == defLink.DefinitionId))
                    {
                        Dummies.Add(defLink);
                    }
                }
            }
        }

        public ClassificationItemLinkCollection ClassificationItemLinkCollection
        {
            get { return Collection as ClassificationItemLinkCollection; }
        }

        #endregion
    }
}
