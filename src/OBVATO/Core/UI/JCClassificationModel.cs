using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using OBVATO.Core.DataObjects;
using OBVATO.Core.BusinessTools;
using OBVATO.Utilities;

namespace OBVATO.Core.UI
{
    /// <summary>
    /// Treeview item model for the treeview acoording to OBVATO.Core.DataObjects.ClassificationItem
    /// </summary>
    public class JCClassificationModel : JCBusinessObjectModel<ClassificationItem>, ITreeviewItemModel
    {
        #region Members

        private JCClassificationItemDependenciesCollectionModel m_ClassificationItemDependenciesModel;
        private ITreeviewRootModel m_Root;
        private bool? m_IsEditable;
        private bool m_NameIsFocused;

        public bool m_IsExpanded;
        private bool m_IsSelected;
        private bool m_IsFilteredOut;
        private bool m_IsMatch = true;
        private ITreeviewItemModel m_Parent;
        private ThreadSafeObservableCollection<ITreeviewItemModel> m_Children;
        private ICollectionView m_ChildrenView;

        private string[] m_Filter;
        private JCFilters m_CustomFilters;

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="JCClassificationModel"/> class.
        /// </summary>
        /// <param name="classificationItem">The classification item.</param>
        public JCClassificationModel(ClassificationItem classificationItem) : base(classificationItem.Context, classificationItem)
        {
        }

        /// <summary>
        /// Creates the children.
        /// </summary>
        public void CreateChildren()
        {
            (Data.Children as ClassificationItemCollection).Tracker.Stop();

            // Children are rebuilt from scratch, so calling this twice never duplicates nodes;
            // each child gets the same Root and builds its own subtree before it is added.
            Children.Clear();

            foreach (var c in Data.Children)
            {
                var child = new JCClassificationModel(c as ClassificationItem) { Parent = this };
                child.Root = Root;
                // Recursion goes depth-first, so a child is fully populated before it appears in
                // Children and the view sees whole subtrees.
                child.CreateChildren();
                Children.Add(child);
            }
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the string value of this classification item.
        /// </summary>
        /// <value>
        /// The string value.
        /// </value>
        public string StringValue
        {
            get
            {
                return Data?.Value != null ? Data.Value.ToString() : string.Empty;
            }
            set
            {
                if (Data != null)
                {
                    // With no localisable string yet, one is created first, so the comparison
                    // below always has a Value to read.
                    if (Data.Value == null)
                    {
                        Data.Value = Singleton<LocalizableStringManager>.Instance.CreateLocalisableString("classification_item_value", value, null, Context);
                        NotifyPropertyChanged("StringValue");
                    }

                    // The change check also runs after creation; when creation already carried the
                    // value, no second write or notification follows.
                    if (Data.Value.Value != value)
                    {
                        Data.Value.Value = value;
                        NotifyPropertyChanged("StringValue");
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the textbox should gain focus or not.
        /// </summary>
        /// <value>
        /// <c>true</c> if the textbox should gain focus; otherwise, <c>false</c>.
        /// </value>
        public bool NameIsFocused
        {
            get { return m_NameIsFocused; }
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
        /// Gets a value indicating whether this classification item is editable.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is editable; otherwise, <c>false</c>.
        /// </value>
        public bool IsEditable
        {
            get
            {
                if (!m_IsEditable.HasValue)
                {
                    // Computed once and cached; later permission or definition changes are not
                    // picked up by this instance.
                    m_IsEditable = Data != null && Data.Definition.IsEditable && !IsModeConsultationOnly;
                }

                return m_IsEditable.Value;
            }
        }

        /// <summary>
        /// True if the ClIem is immutable or the app is in consultation mode
        /// </summary>
        public bool IsImmutableOrReadOnly
        {
            get
            {
                // A detached model with no Data counts as read-only.
                if (Data == null)
                {
                    return true;
                }
                else
                {
                    return Data.IsImmutable || IsModeConsultationOnly;
                }
            }
        }

        /// <summary>
        /// Gets the corresponding <see cref="JCClassificationItemDependenciesCollectionModel"/>.
        /// </summary>
        /// <value>
        /// The dependencies model.
        /// </value>
        public JCClassificationItemDependenciesCollectionModel ClassificationItemDependenciesModel
        {
            get
            {
                // Built lazily and only when Data is present; DetachData clears it, so the next
                // access after reattaching builds a fresh one.
                if (Data != null && m_ClassificationItemDependenciesModel == null)
                {
                    m_ClassificationItemDependenciesModel = new JCClassificationItemDependenciesCollectionModel(Data.Dependencies, Data, false, Context);
                }

                return m_ClassificationItemDependenciesModel;
            }
        }

        /// <summary>
        /// Checks if the underlying classification item is active or not.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is active; otherwise, <c>false</c>.
        /// </value>
        public bool IsActive
        {
            get
            {
                return Data.IsActive;
            }
        }

        /// <summary>
        /// Gets if the underlying profile is in consultation mode.
        /// </summary>
        public bool IsModeConsultationOnly
        {
            get
            {
                // Consultation mode means the READ check on -203 fails; this is asked again on
                // every call, never cached.
                return !Singleton<PermissionManager>.Instance.HasAccess(-203, BusinessOperation.READ, Context);
            }
        }

        #endregion

        #region Overridden Methods

        /// <summary>
        /// Performs operations when <see cref="JCBusinessObjectModel.Data"/> is set.
        /// </summary>
        protected override void AttachData()
        {
            base.AttachData();
            // Lets bindings fetch the dependencies model again, since DetachData may have dropped
            // the previous one.
            NotifyPropertyChanged("ClassificationItemDependenciesModel");
        }

        /// <summary>
        /// Performs clean-up operations before detaching from the data and property change handler.
        /// </summary>
        public override void DetachData()
        {
            base.DetachData();

            // The dependencies model is detached before being dropped so it leaves no collection
            // handlers behind.
            if (m_ClassificationItemDependenciesModel != null)
            {
                m_ClassificationItemDependenciesModel.DetachCollection();
                m_ClassificationItemDependenciesModel = null;
            }
        }


        /// <summary>
        /// Execute the command to save
        /// </summary>
        /// <param name="parameter"></param>
        protected override bool ExecuteSave(object parameter)
        {
            // IsNew is captured before saving because a successful save may clear it.
            var isNew = Data.IsNew;

            if (Data.IsNew && Data.Value != null)
            {
                // Keys are copied to an array first because writing through the indexer while
                // enumerating the live key collection could invalidate the enumeration.
                var keys = new string[Data.Value.Values.Keys.Count];
                Data.Value.Values.Keys.CopyTo(keys, 0);

                foreach (var iso2 in keys)
                {
                    // A new item stores the edited text under every language key, so all cultures
                    // begin with the same value.
                    Data.Value[iso2] = StringValue;
                }
            }

            var res = base.ExecuteSave(parameter);
            if (isNew && res && Parent != null)
            {
                // After a new child is saved, selection moves to the parent and the parent's view
                // is refreshed so the sorted, filtered list shows the child in place.
                IsSelected = false;
                Parent.IsSelected = true;
                (Parent.ChildrenView).Refresh();
            }

            return res;
        }


        /// <summary>
        /// Execute the command to cancel the changes
        /// </summary>
        /// <param name="parameter"></param>
        protected override void ExecuteCancel(object parameter)
        {
            // Detaching first keeps the rollback steps below from raising change handlers on this
            // model; AttachData at the end restores them.
            DetachData();

            if (Data.IsNew)
            {
                // A new, unsaved item is removed from the tree and selection goes back to its
                // parent, through Root when there is one.
                Parent.Children.Remove(this);
                if (Root != null)
                {
                    Root.SelectedItem = Parent;
                }
                else
                {
                    Parent.IsSelected = true;
                }
            }
            else
            {
                // The shared value string list is reloaded before CancelEdit and Refresh so the
                // item picks up the stored text rather than the edited one.
                Singleton<LocalizableStringManager>.Instance.GetStringList("classification_item_value", Context).Refresh();
                // Children are held aside and restored while the tracker is paused, so refreshing
                // the item does not replace its child collection and the restore itself is not
                // tracked as a change.
                var children = Data.Children;
                Data.CancelEdit();
                Data.Refresh();
                Data.Tracker.Pause();
                Data.Children = children;
                Data.Tracker.Resume();
                NotifyPropertyChanged("StringValue");
            }

            NotifyPropertyChanged("IsDirty");
            AttachData();
        }

        #endregion

        #region Implementation of ITreeviewItemModel

        /// <summary>
        /// Gets or sets a value indicating whether this instance is selected.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is selected; otherwise, <c>false</c>.
        /// </value>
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
        /// Gets or sets a value indicating whether this instance is expanded.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is expanded; otherwise, <c>false</c>.
        /// </value>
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


        /// <summary>
        /// Gets or sets a value indicating whether this instance is match.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is match; otherwise, <c>false</c>.
        /// </value>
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
        /// Gets or sets a value indicating whether this instance is filtered out.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is filtered out; otherwise, <c>false</c>.
        /// </value>
        public bool IsFilteredOut
        {
            get
            {
                return m_IsFilteredOut;
            }
            set
            {
                // No change notification is raised; the filter takes effect only when the owning
                // ChildrenView is refreshed.
                if (m_IsFilteredOut != value)
                {
                    m_IsFilteredOut = value;
                }
            }
        }



        /// <summary>
        /// Gets or sets the parent of this item.
        /// </summary>
        /// <value>
        /// The parent.
        /// </value>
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
        /// Gets or sets the root node..
        /// </summary>
        /// <value>
        /// The root.
        /// </value>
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
        /// Gets or sets the children.
        /// </summary>
        /// <value>
        /// The children.
        /// </value>
        public IList<ITreeviewItemModel> Children
        {
            get
            {
                if (m_Children == null)
                {
                    // The collection is created on the UI dispatcher, so a first access from a
                    // worker thread still yields a collection owned by the UI thread.
                    Singleton<JCUIDispatcher>.Instance.Current.Invoke(() =>
                    {
                        m_Children = new ThreadSafeObservableCollection<ITreeviewItemModel>();
                    });
                }
                return m_Children;
            }
        }

        /// <summary>
        /// Gets or sets the children view.
        /// </summary>
        /// <value>
        /// The children view.
        /// </value>
        public ICollectionView ChildrenView
        {
            get
            {
                if (m_ChildrenView == null)
                {
                    m_ChildrenView = CollectionViewSource.GetDefaultView(Children);
                    // Hides children flagged IsFilteredOut; the view must be refreshed after the
                    // flags change.
                    m_ChildrenView.Filter = i => !((ITreeviewItemModel)i).IsFilteredOut;
                    m_ChildrenView.SortDescriptions.Clear();
                    // Sorted by the displayed text via a property path; items with no Value have
                    // nothing on that path to sort by.
                    m_ChildrenView.SortDescriptions.Add(new SortDescription("Data.Value.Value", ListSortDirection.Ascending));
                }

                return m_ChildrenView;
            }
        }

        /// <summary>
        /// Gets the search string.
        /// </summary>
        /// <value>
        /// The search string.
        /// </value>
        public string SearchString
        {
            get
            {
                return StringValue;
            }
        }

        /// <summary>
        /// Gets or sets the filter to apply.
        /// </summary>
        /// <value>
        /// The filter.
        /// </value>
        public string[] Filter
        {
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
        /// Gets or sets the additional custom filters.
        /// </summary>
        /// <value>
        /// The custom filters.
        /// </value>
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

        /// <summary>
        /// Not used in this class
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        protected override bool ExecuteCreateNew(object parameter)
        {
            // New items in this tree are not created through this command.
            throw new System.NotSupportedException();
        }

        #endregion
    }
}
