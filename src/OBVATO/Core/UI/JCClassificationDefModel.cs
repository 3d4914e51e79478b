/*
 * Tree node model for one classification definition, wrapping a ClassificationDef. CreateChildren
 * builds an item node for each of the definition's items, passing Parent and Root down so the item
 * nodes can build their own descendants. OnDataPropertyChanged keeps the definition's deprecated,
 * unique, always-visible and obligatory flags consistent with one another. StringValue and Name
 * expose the localizable name used for display, sorting, searching and saving. The tree-state
 * properties are read by the collection model and the views, and Cancel removes an unsaved
 * definition from its root.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using OBVATO.Utilities;
using OBVATO.Core.DataObjects;

namespace OBVATO.Core.UI
{
    /// <summary>
    /// Represents a classification definition within the classification tree
    /// </summary>
    public class JCClassificationDefModel : JCBusinessObjectModel<ClassificationDef>, ITreeviewItemModel
    {
        #region Member variables
        /// <summary>
        /// Starts true, so a node counts as matching until a search clears it.
        /// </summary>
        bool m_IsMatch = true;
        public bool m_IsExpanded;
        ITreeviewRootModel m_Root;
        bool m_NameIsFocused;
        JCClassificationDefLinkCollectionModel m_ClassificationDefLinks;

        /// <summary>
        /// Created on the UI dispatcher the first time Children is read.
        /// </summary>
        ThreadSafeObservableCollection<ITreeviewItemModel> m_Children;
        ICollectionView m_ChildrenView;

        bool m_IsSelected;
        bool m_IsFilteredOut;
        ITreeviewItemModel m_Parent;
        string[] m_Filter;
        JCFilters m_CustomFilters;
        /// <summary>
        /// Null until IsEditable is first read; the value is then cached.
        /// </summary>
        private bool? m_IsEditable;
        #endregion

        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="classificationDef">Classification data object</param>
        public JCClassificationDefModel(ClassificationDef classificationDef)
            : base(classificationDef != null ? classificationDef.Context : null, 
                  classificationDef, false)
        {
        }

        /// <summary>
        /// Creates the children from the underlying data model.
        /// </summary>
        public void CreateChildren()
        {
            Data.Items.Tracker.Stop();
            // Clearing first makes a rebuild replace the item nodes; Root must already be set here
            // because each child copies it and then recursively builds its own children.
            Children.Clear();
            foreach (ClassificationItem item in Data.Items)
            {
                JCClassificationModel model = new JCClassificationModel(item);
                model.Parent = this;
                model.Root = Root;
                model.CreateChildren();
                Children.Add(model);
            }
        }

        #endregion
        #region Events
        /// <summary>
        /// Handles an update of the data model propertyname.
        /// </summary>
        /// <param name="propertyName">The name of the property was changed in the datamodel</param>
        public override void OnDataPropertyChanged(string propertyName)
        {
            // The base handler runs first. A name change re-raises Name and StringValue, since
            // StringValue is derived from Name.
            base.OnDataPropertyChanged(propertyName);
            if (propertyName == "Name")
            {
                NotifyPropertyChanged("Name");
                NotifyPropertyChanged("StringValue");
                return;
            }

            // The flag rules below run only when State is not Undefined.
            if (Data != null && Data.State != BusinessObject.BusinessObjectState.Undefined)
            {
                if (propertyName == "IsDeprecated")
                {
                    // A deprecated definition is never unique and never always visible
                    if (Data.IsDeprecated)
                    {
                        Data.IsUnique = false;
                        Data.IsAlwaysVisible = false;
                    }
                }
                else if (propertyName == "IsUnique")
                {
                    // An unique definition is never deprecated
                    if (Data.IsUnique)
                    {
                        Data.IsDeprecated = false;

                    }
                }
                else if (propertyName == "IsAlwaysVisible")
                {
                    // An always visible definition is never deprecated
                    if (Data.IsAlwaysVisible)
                    {
                        Data.IsDeprecated = false;
                    }
                    else
                    {
                        // Clearing always-visible also clears obligatory, and setting obligatory
                        // sets always-visible below, so obligatory never stands without
                        // always-visible.
                        Data.IsObligatory = false;

                    }
                }
                else if (propertyName == "IsObligatory")
                {
                    // An obligatory definition is always visible
                    if (Data.IsObligatory)
                    {
                        Data.IsAlwaysVisible = true;
                    }
                }
            }
        }


        /// <summary>
        /// Gets or sets the name of the classification definition
        /// </summary>
        public string StringValue
        {
            get
            {
                // Falls back to an empty string when there is no data or no name yet.
                if (Data != null && Data.Name != null)
                {
                    return Data.Name.ToString();
                }
                return string.Empty;
            }
            set
            {
                if (Data != null)
                {
                    // With no name yet, a localizable string is created in the
                    // classification_def_name list holding the typed text; after that only a
                    // changed value is written back.
                    if (Data.Name == null)
                    {
                        Data.Name = OBVATO.Utilities.Singleton<LocalizableStringManager>.Instance.CreateLocalisableString("classification_def_name", value, null, Context);
                    }
                    if (Data.Name.Value != value)
                    {
                        Data.Name.Value = value;
                    }
                }
            }
        }

        public LocalizableString Name
        {
            get
            {
                return Data.Name;
            }
            set
            {
                if (Data != null)
                {
                    // Name is created from value.Value when absent; the given object is then
                    // assigned if it differs, and Name is re-raised on every set.
                    if (Data.Name == null)
                    {
                        Data.Name = OBVATO.Utilities.Singleton<LocalizableStringManager>.Instance.CreateLocalisableString("classification_def_name", value.Value, null, Context);
                    }
                    if (Data.Name != value)
                    {
                        Data.Name = value;
                    }
                    NotifyPropertyChanged("Name");
                }
            }
        }

        public JCClassificationDefLinkCollectionModel ClassificationDefLinks
        {
            get
            {
                // Built on first read around the definition's DefLinks; returns null while Data is
                // null.
                if (m_ClassificationDefLinks == null)
                {
                    ClassificationDef data = Data;
                    if (data != null)
                    {
                        m_ClassificationDefLinks = new JCClassificationDefLinkCollectionModel(data.DefLinks);
                    }
                }
                return m_ClassificationDefLinks;
            }
        }
        /// <summary>
        /// Indicates wheter or not the item is in edit mode.
        /// </summary>
        public bool NameIsFocused
        {
            get
            {
                return m_NameIsFocused;
            }
            set
            {
                if (m_NameIsFocused != value)
                {
                    m_NameIsFocused = value;
                    NotifyPropertyChanged("NameIsFocused");
                }
            }
        }

        /// <summary>
        /// Returns the state of the definition
        /// </summary>
        public bool IsActive
        {
            get
            {
                // The inverse of IsDeprecated; FilterActiveClassifications relies on it.
                return !Data.IsDeprecated;
            }
        }

        /// <summary>
        /// Returns if the definition is editable.
        /// </summary>
        public bool IsEditable
        {
            get
            {
                if (m_IsEditable == null)
                {
                    // Computed once, so later changes to Data.IsEditable or to the permission are
                    // not picked up by this node.
                    m_IsEditable = Data != null && (Data.IsEditable && !IsModeConsultationOnly);
                }
                return m_IsEditable.Value;
            }
        }

        public bool IsModeConsultationOnly
        {
            get
            {
                // check permission
                return !Singleton<OBVATO.Core.BusinessTools.PermissionManager>.Instance.HasAccess(-203, 2, Context);
            }
        }

        #endregion

        #region Save/Create/Cancel

        protected override bool ExecuteSave(object parameter)
        {
            // For a new definition, every language key of the name receives the current
            // StringValue, so a name typed in one language is stored for all. The keys are copied
            // to an array first so the loop does not enumerate Values.Keys while writing entries.
            if (this.Data.IsNew && this.Data.Name != null)
            {
                string[] indexer = new string[this.Data.Name.Values.Keys.Count];
                this.Data.Name.Values.Keys.CopyTo(indexer, 0);
                for (int i = 0; i < indexer.Length; i++)
                {
                    this.Data.Name[indexer[i]] = this.StringValue;
                }
            }
            return base.ExecuteSave(parameter);
        }

        protected override bool ExecuteCreateNew(object parameter)
        {
            // Creating a new object from a definition node is not supported here and reports
            // false.
            return false;
        }

        protected override void ExecuteCancel(object parameter)
        {
            // An unsaved definition is flagged deleted and removed from the root's tree. A saved
            // one has its name list reloaded, its edit cancelled and its data refreshed, and Name
            // is re-raised so bound views show the restored name.
            if (Data.IsNew)
            {
                Data.IsDeleted = true;
                if (Root != null)
                {
                    Root.Remove(this);
                }
            }
            else
            {
                OBVATO.Utilities.Singleton<OBVATO.Core.DataObjects.LocalizableStringManager>.Instance.GetStringList("classification_def_name", Context).Refresh();
                Data.CancelEdit();
                Data.Refresh();
                NotifyPropertyChanged("Name");
            }
        }

        #endregion

        #region Tree Model

        /// <summary>
        /// Indicates if the item is currently selected.
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return m_IsSelected;
            }
            set
            {
                if (m_IsSelected != value)
                {
                    m_IsSelected = value;
                    NotifyPropertyChanged("IsSelected");
                }
            }
        }
        /// <summary>
        /// Indicates wheter or not the item is expanded.
        /// </summary>
        public bool IsExpanded
        {
            get
            {
                return m_IsExpanded;
            }
            set
            {
                if (m_IsExpanded != value)
                {
                    m_IsExpanded = value;
                    NotifyPropertyChanged("IsExpanded");
                }
            }
        }

        public bool IsMatch
        {
            get
            {
                return m_IsMatch;
            }
            set
            {
                if (m_IsMatch != value)
                {
                    m_IsMatch = value;
                    NotifyPropertyChanged("IsMatch");
                }
            }
        }

        /// <summary>
        /// Indicates wheter or not the item is filtered out, i.e. will 
        /// be disabled for (in)direct select and activate
        /// </summary>
        public bool IsFilteredOut
        {
            get
            {
                return m_IsFilteredOut;
            }
            set
            {
                if (m_IsFilteredOut != value)
                {
                    m_IsFilteredOut = value;
                }
            }
        }
        /// <summary>
        /// Gets or sets the model parent of the present model
        /// </summary>
        public ITreeviewItemModel Parent
        {
            get
            {
                return m_Parent;
            }
            set
            {
                if (m_Parent != value)
                {
                    m_Parent = value;
                    NotifyPropertyChanged("Parent");
                }
            }
        }

        /// <summary>
        /// Gets or sets the model root of the present model.
        /// </summary>
        public ITreeviewRootModel Root
        {
            get
            {
                return m_Root;
            }
            set
            {
                if (m_Root != value)
                {
                    m_Root = value;
                    NotifyPropertyChanged("Root");
                }
            }
        }
        /// <summary>
        /// Gets the children items of the present item.
        /// </summary>
        public IList<ITreeviewItemModel> Children
        {
            get
            {
                if (m_Children == null)
                {
                    // Created through the UI dispatcher so the collection belongs to the UI thread
                    // even when CreateRoots runs on a worker task.
                    Singleton<JCUIDispatcher>.Instance.Current.Invoke(delegate
                       {
                           m_Children = new ThreadSafeObservableCollection<ITreeviewItemModel>();
                       });
                }
                return m_Children;
            }
        }
        /// <summary>
        /// Gets a collection view of the children items.
        /// </summary>
        public ICollectionView ChildrenView
        {
            get
            {
                if (m_ChildrenView == null)
                {
                    // Uses the default view of Children, so every binding shares one filter and
                    // sort; nodes flagged IsFilteredOut are hidden, and the rest are ordered by
                    // item value.
                    m_ChildrenView = CollectionViewSource.GetDefaultView(Children);
                    m_ChildrenView.Filter = delegate(object i)
                    {
                        return !(i as ITreeviewItemModel).IsFilteredOut;
                    };

                    m_ChildrenView.SortDescriptions.Clear();
                    m_ChildrenView.SortDescriptions.Add(new SortDescription("Data.Value.Value", ListSortDirection.Ascending));
                }
                return m_ChildrenView;
            }
        }

        public string SearchString
        {
            get
            {
                // Searches match against the display name.
                return StringValue;
            }
        }

        /// <summary>
        /// The allowed strings as filter for this object.
        /// </summary>
        public string[] Filter
        {
            // Filter and CustomFilters are plain storage, set and read by the tree's filtering
            // code.
            get
            {
                return m_Filter;
            }
            set
            {
                m_Filter = value;
            }
        }

        /// <summary>
        /// Gets or sets the collection of custom criteria filters..
        /// </summary>
        public JCFilters CustomFilters
        {
            get
            {
                return m_CustomFilters;
            }
            set
            {
                m_CustomFilters = value;
            }
        }
        #endregion
    }
}
