/*
 * Builds an editable list of the classification values that a set of objects of one class
 * currently carry, and later applies the user's edits back to those objects' in-memory
 * classification links. InitializeClassifications queries the links for the given object ids and
 * class, groups them by classification item, and creates one ClassificationMultiEditItemModel per
 * item with its original and new id set to the same value. SynchClassifications then reads each
 * row's original and new id to decide whether to add, remove or replace a link on every object
 * passed in. The two calls share only the Items list, so edits made to rows between them decide
 * what is written; nothing is saved here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Utilities;

namespace OBVATO.Business.Model
{
    /// <summary>
    /// Provides the means to edit the classification of the same type at the same time.
    /// It can be used to remove a classification value, change it for another or simply 
    /// apply a new classification to all objects.
    /// </summary>
    public class ClassificationMultiEditModel : JCBaseModel
    {
        //
        //  Private variables
        //
        private ObservableItemCollection<ClassificationMultiEditItemModel> m_Items;
        /// <summary>
        /// Ids of the objects being edited together; its length is the count a classification must
        /// reach to be shown as applying to all of them rather than to only some.
        /// </summary>
        private int[] m_ObjectIds;
        /// <summary>
        /// Object class shared by all edited objects; a value of 0 makes InitializeClassifications
        /// leave Items empty.
        /// </summary>
        private int m_ObjectClassId;
        private Context m_Context;

        //
        //  Constructors
        //
        public ClassificationMultiEditModel(Context context, int[] objectIds, int objectClassId)
        {
            m_Context = context;
            m_ObjectIds = objectIds;
            m_ObjectClassId = objectClassId;
        }

        //
        //  Public methods
        //
        public void InitializeClassifications()
        {
            // Clearing first means a second call rebuilds the rows from the data instead of
            // appending duplicates; with no ids or a zero class id the list simply stays empty.
            Items.Clear();
            if (m_ObjectIds != null && m_ObjectIds.Length > 0 && m_ObjectClassId != 0)
            {
                ClassificationItemLinkCollection classificationLinks = new ClassificationItemLinkCollection(m_Context);
                Criteria criteria = new Criteria();
                // Restricts the query to links of the edited object class and, through the In
                // criterion below, to the edited object ids, so links of other objects never enter
                // the grouping.
                criteria.Add(new Criterion(
                                            ListEntity.ClassificationItemLink,
                                            ClassificationItemLinkAttributes.ObjectClassId,
                                            m_ObjectClassId),
                                            Criteria.LogicalOperartors.And);
                criteria.Add(new Criterion(
                                            ListEntity.ClassificationItemLink,
                                            ClassificationItemLinkAttributes.ObjectId,
                                            m_ObjectIds,
                                            Criterion.Operators.In),
                                            Criteria.LogicalOperartors.And);

                classificationLinks.Load(criteria, 0, 0);

                // One group per classification item id; a group's size is the number of links to
                // that item among the edited objects.
                IEnumerable<IGrouping<int, ClassificationItemLink>> classificationLinkGroups = classificationLinks.GroupBy(x => x.ClassificationItemId);

                // Skipping the item query when no link was found avoids an In criterion with an
                // empty id list.
                if (classificationLinkGroups.Any())
                {
                    ClassificationItemCollection classificationItems = new ClassificationItemCollection(m_Context);
                    // Loads only the classification items referenced by at least one link, using
                    // the group keys as the id list.
                    classificationItems.Load(new Criterion(
                                             ListEntity.ClassificationItem,
                                             StandardAttributes.Id,
                                             classificationLinkGroups.Select(x => x.Key).ToArray(),
                                             Criterion.Operators.In),
                                             0, 0);

                    ClassificationDefCollection definitions = classificationItems.LoadRelatedClassificationDefs();
                    // Attaches the loaded definitions to the items; the definition name read for
                    // each row below depends on this step.
                    classificationItems.AssignClassificationDefs(definitions);

                    Dictionary<int, ClassificationItem> classificationItemsDico = classificationItems.GetFlatDictionaryItems();

                    foreach (IGrouping<int,ClassificationItemLink> classifGroup in classificationLinkGroups)
                    {
                        ClassificationItem classif;
                        // A group whose item was not among the loaded ones produces no row.
                        if (classificationItemsDico.TryGetValue(classifGroup.Key, out classif))
                        {
                            // Original and new ids start equal, so every row begins not dirty. For
                            // example, with three object ids, an item linked to all three gets
                            // IsPartial false, while one linked to only two of them gets IsPartial
                            // true.
                            Items.Add(new ClassificationMultiEditItemModel()
                            {
                                IsPartial = classifGroup.Count() != m_ObjectIds.Length,
                                OriginalClassificationItemId = classifGroup.Key,
                                NewClassificationItemId = classifGroup.Key,
                                ClassificationItemValue = classif.PathValue,
                                ClassificationDefId = classif.ClassificationDefId,
                                ClassificationDefName = classif.Definition.Name.Value
                            });
                        }
                    }

                }

            }
        }
        /// <summary>
        /// Applies each row's edit to the given objects' Classifications lists; rows whose original
        /// and new ids are equal, including both null, match none of the branches and change
        /// nothing.
        /// </summary>
        public void SynchClassifications(IEnumerable<IClassificableObject> classificableObjects)
        {
            foreach (ClassificationMultiEditItemModel multiEditItem in Items)
            {    
                // A row with no original id and a chosen new id is an addition: the link is added
                // to every object that lacks it, whichever objects held it before.
                // InitializeClassifications never produces such a row.
                if (multiEditItem.OriginalClassificationItemId == null && multiEditItem.NewClassificationItemId != null)
                {
                    foreach (IClassificableObject clasifiableObject in classificableObjects)
                    {
                        // Checking for an existing link first keeps an object from getting the
                        // same classification item twice.
                        if (!clasifiableObject.Classifications.Any(x => x.ClassificationItemId == multiEditItem.NewClassificationItemId.Value))
                        {
                            clasifiableObject.Classifications.Add(new ClassificationItemLink(m_Context)
                            {
                                ClassificationItemId = multiEditItem.NewClassificationItemId.Value
                            });
                        }
                    }
                }
                else if (multiEditItem.OriginalClassificationItemId != null && multiEditItem.NewClassificationItemId == null)
                {
                    // A row whose new id was cleared is a removal: the first link matching the
                    // original id is removed from each object, and objects without it are left
                    // alone.
                    foreach (IClassificableObject clasifiableObject in classificableObjects)
                    {
                        ClassificationItemLink classificationToRemove = clasifiableObject.Classifications.FirstOrDefault(x => x.ClassificationItemId == multiEditItem.OriginalClassificationItemId.Value);
                        if (classificationToRemove != null)
                        {
                            clasifiableObject.Classifications.Remove(classificationToRemove);
                        }
                    }
                }
                else if (multiEditItem.OriginalClassificationItemId != multiEditItem.NewClassificationItemId)
                {
                    // Reached only when both ids are non-null and differ, since the null cases
                    // were handled above or compare equal. This replacement touches only objects
                    // already holding the original item, so a partial row stays partial.
                    foreach (IClassificableObject clasifiableObject in classificableObjects)
                    {
                        ClassificationItemLink classificationToReplace = clasifiableObject.Classifications.FirstOrDefault(x => x.ClassificationItemId == multiEditItem.OriginalClassificationItemId.Value);
                        if (classificationToReplace != null)
                        {
                            // If the object already carries the target item, the original link is
                            // dropped instead of repointed, so the object does not end up with two
                            // links to the same item.
                            if (clasifiableObject.Classifications.Any(x => x.ClassificationItemId == multiEditItem.NewClassificationItemId.Value))
                            {
                                clasifiableObject.Classifications.Remove(classificationToReplace);
                            }
                            else
                            {
                                // Otherwise the existing link object is repointed to the new item
                                // rather than removed and recreated.
                                classificationToReplace.ClassificationItemId = multiEditItem.NewClassificationItemId.Value;
                            }
                        }
                    }
                }
            }
        }

        //
        //  Public properties
        //
        public int[] ObjectIds
        {
            get { return m_ObjectIds; }
        }
        public Context Context
        {
            get { return m_Context; }
        }
        public ObservableItemCollection<ClassificationMultiEditItemModel> Items
        {
            get
            {
                // Created on first read so Items is never null, even before
                // InitializeClassifications runs.
                if( m_Items == null ) { m_Items = new ObservableItemCollection<ClassificationMultiEditItemModel>(); }
                return m_Items;
            }
            set
            {
                // The change notification is raised only when a different collection instance is
                // assigned.
                if (m_Items != value)
                {
                    m_Items = value;
                    NotifyPropertyChanged("Items");
                }
            }
        }
    }

    /// <summary>
    /// One row of the multi-edit: a classification item as found on the edited objects (original
    /// id) and the item it should become (new id), with display values for its definition and path.
    /// A null new id marks the row as a removal and a null original id marks an addition, as read
    /// by SynchClassifications.
    /// </summary>
    public class ClassificationMultiEditItemModel : JCBaseModel
    {
        //
        //  Private variables
        //
        private bool m_IsPartial;
        /// <summary>
        /// Item id the row was loaded with; null for a row that did not come from existing links.
        /// </summary>
        private int?  m_OriginalClassificationItemId;
        private int? m_NewClassificationItemId;
        private int? m_ClassificationDefId;
        private string m_ClassificationDefName;
        private string m_ClassificationItemValue;

        //
        //  Constructors
        //
        public ClassificationMultiEditItemModel()
        {
        }

        //
        //  Public properties
        //
        public string ToolTip
        {
            // Chooses among four messages by two flags: whether the item is on only some of the
            // objects, and whether the row has been edited.
            get
            {
                if (IsPartial)
                {
                    if (IsDirty)
                    {
                        return ModelStrings.ClassificationMultiEditPartialChanged;
                    }
                    else
                    {
                        return ModelStrings.ClassificationMultiEditPartialUnchanged;
                    }
                }
                else
                {
                    if (IsDirty)
                    {
                        return ModelStrings.ClassificationMultiEditAllChanged;
                    }
                    else
                    {
                        return ModelStrings.ClassificationMultiEditAllUnchanged;
                    }
                }
            }
        }
        public bool IsDirty
        {
            // Nullable comparison: two nulls count as equal, while a null against a value counts
            // as changed.
            get { return OriginalClassificationItemId != NewClassificationItemId; }
}
        public bool IsPartial
        {
            get { return m_IsPartial; }
            set
            {
                if (m_IsPartial != value)
                {
                    m_IsPartial = value;
                    NotifyPropertyChanged("IsPartial");
                    // ToolTip depends on IsPartial, so bindings to it are told to refresh too.
                    NotifyPropertyChanged("ToolTip");
                }
            }
        }
        public int? OriginalClassificationItemId
        {
            get { return m_OriginalClassificationItemId; }
            set
            {
                if (m_OriginalClassificationItemId != value)
                {
                    m_OriginalClassificationItemId = value;
                    NotifyPropertyChanged("OriginalClassificationItemId");
                    // IsDirty and ToolTip are computed from this id, so their notifications are
                    // raised here as well; NewClassificationItemId does the same.
                    NotifyPropertyChanged("IsDirty");
                    NotifyPropertyChanged("ToolTip");
                }
            }
        }
        public int? NewClassificationItemId
        {
            get { return m_NewClassificationItemId; }
            set
            {
                if (m_NewClassificationItemId != value)
                {
                    m_NewClassificationItemId = value;
                    NotifyPropertyChanged("NewClassificationItemId");
                    NotifyPropertyChanged("IsDirty");
                    NotifyPropertyChanged("ToolTip");
                }
            }
        }
        public string ClassificationItemValue
        {
            get { return m_ClassificationItemValue; }
            set
            {
                if (m_ClassificationItemValue != value)
                {
                    m_ClassificationItemValue = value;
                    NotifyPropertyChanged("ClassificationItemValue");
                }
            }
        }
        public int? ClassificationDefId
        {
            get { return m_ClassificationDefId; }
            set
            {
                if (m_ClassificationDefId != value)
                {
                    m_ClassificationDefId = value;
                    NotifyPropertyChanged("ClassificationDefId");
                }
            }
        }
        public string ClassificationDefName
        {
            get { return m_ClassificationDefName; }
            set
            {
                if (m_ClassificationDefName != value)
                {
                    m_ClassificationDefName = value;
                    NotifyPropertyChanged("ClassificationDefName");
                }
            }
        }
    }

}
