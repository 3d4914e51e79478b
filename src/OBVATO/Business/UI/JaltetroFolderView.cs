/*
 * Wraps one folder data object as a node for a tree view, exposing selection, expansion and search
 * state as bindable properties. The child list and its filtered, sorted view are created lazily
 * through the UI dispatcher on first read. Changes to the folder's IsDirty flag are forwarded as
 * this node's own IsDirty notification. Refresh reloads the folder, drops the cached
 * classification view so it is rebuilt on next read, and tells bindings that every property
 * changed.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Data;
using OBVATO.Business.UI;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;
using OBVATO.Utilities;

namespace OBVATO.Business.UI 
{
    /// <summary>
    /// Tree node wrapping one JaltetroFolder; a node with no Parent counts as the root.
    /// </summary>
    public class JaltetroFolderView : JCBaseModel, ITreeviewItemModel 
    {
        /// <summary>
        /// Starts true, so a node counts as matching until a search sets it otherwise.
        /// </summary>
        private bool m_IsMatch = true;
        /// <summary>
        /// Writing this field directly skips the PropertyChanged notification that the IsExpanded
        /// setter raises.
        /// </summary>
        public bool m_IsExpanded;
        private ITreeviewRootModel m_Root;
        protected JCFilters m_CustomFilters;

        private bool m_IsSelected;
        private bool m_IsFilteredOut;
        private ITreeviewItemModel m_Parent;

        private IList<ITreeviewItemModel> m_Children;
        private ICollectionView m_ChildrenView;
        private string[] m_Filter;

        private ClassificationItemLinkCollectionView m_Classifications;

        /// <summary>
        /// Passes a null parent, so the node is a root and IsRoot returns true.
        /// </summary>
        public JaltetroFolderView(JaltetroFolder folder) : this(folder, null) {}

        public JaltetroFolderView(JaltetroFolder folder, JaltetroFolderView parent) 
        {
            Folder = folder;
            Parent = parent;
            // Lets the folder's IsDirty changes reach bindings on this view through
            // Folder_PropertyChanged.
            Folder.PropertyChanged += Folder_PropertyChanged;
        }

        public JaltetroFolder Folder { get; private set; }

        public ClassificationItemLinkCollectionView Classifications 
        {
            get 
            {
                if (m_Classifications == null) 
                {
                    // Built on first read over the folder's Classifications and Context; Refresh
                    // sets the field to null so the next read builds a new one.
                    m_Classifications = new ClassificationItemLinkCollectionView(new Business.Model.ClassificationItemLinkCollectionModel(Folder.Classifications), Folder.Context, null);
                }
                return m_Classifications;
            }
        }

        public bool IsRoot 
        {
            get { return Parent == null; }
        }

        public int SubFolderCount 
        {
            // Reading Children creates the list on first use; the count includes children that
            // ChildrenView hides as filtered out.
            get { return Children.Count; }
        }

        public bool IsDirty 
        {
            get { return Folder.IsDirty; }
        }

        public bool IsSelected 
        {
            get { return m_IsSelected; }
            set 
            {
                if (m_IsSelected != value) 
                {
                    m_IsSelected = value;
                    NotifyPropertyChanged("IsSelected");
                }
            }
        }

        public bool IsExpanded 
        {
            get { return m_IsExpanded; }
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
            get { return m_IsMatch; }
            set 
            {
                if (m_IsMatch != value) 
                {
                    m_IsMatch = value;
                    NotifyPropertyChanged("IsMatch");
                }
            }
        }

        public bool IsFilteredOut 
        {
            get { return m_IsFilteredOut; }
            set 
            {
                if (m_IsFilteredOut != value) 
                {
                    // Raises no notification; the parent's ChildrenView filter reads this flag, so
                    // the change only shows once that view re-runs its filter.
                    m_IsFilteredOut = value;
                }
            }
        }

        public ITreeviewItemModel Parent 
        {
            get { return m_Parent; }
            set 
            {
                if (m_Parent != value) 
                {
                    m_Parent = value;
                    NotifyPropertyChanged("Parent");
                }
            }
        }

        public ITreeviewRootModel Root 
        {
            get { return m_Root; }
            set 
            {
                if (m_Root != value) 
                {
                    m_Root = value;
                    NotifyPropertyChanged("Root");
                }
            }
        }

        public IList<ITreeviewItemModel> Children 
        {
            get 
            {
                if (m_Children == null) 
                {
                    // The list is created inside the UI dispatcher's Invoke, whichever thread
                    // first reads Children.
                    Singleton<JCUIDispatcher>.Instance.Current.Invoke((() =>
                    {
                        m_Children = new ThreadSafeObservableCollection<ITreeviewItemModel>();
                    }));
                }
                return m_Children;
            }
        }

        public ICollectionView ChildrenView 
        {
            get 
            {
                if (m_ChildrenView == null) 
                {
                    Singleton<JCUIDispatcher>.Instance.Current.Invoke((() =>
                    {
                        // GetDefaultView returns the default view shared by every binding to
                        // Children, so the filter and sort set here apply to all of them.
                        m_ChildrenView = CollectionViewSource.GetDefaultView(Children);
                        // Hides each child whose IsFilteredOut is true; the cast holds because the
                        // list only holds ITreeviewItemModel items.
                        m_ChildrenView.Filter = i => !((ITreeviewItemModel) i).IsFilteredOut;
                        // Sorts by the property path Folder.Name, so children named "Beta" and
                        // "Alpha" show as Alpha, then Beta.
                        m_ChildrenView.SortDescriptions.Add(new SortDescription("Folder.Name", ListSortDirection.Ascending));
                    })); 
                }
                return m_ChildrenView;
            }
        }

        public string SearchString 
        {
            get { return Folder.Name; }
        }

        public string[] Filter 
        {
            get { return m_Filter; }
            set { m_Filter = value; }
        }


        public JCFilters CustomFilters 
        {
            get { return m_CustomFilters; }
            set { m_CustomFilters = value; }
        }


        public void Refresh() 
        {
            Folder.Refresh();
            m_Classifications = null;
            // A null property name tells bindings that every property may have changed, so all of
            // them are read again.
            NotifyPropertyChanged(null);
        }

        private void Folder_PropertyChanged(object sender, PropertyChangedEventArgs e) 
        {
            // A null or empty name means all of the folder's properties changed, so IsDirty is
            // raised in that case as well as when IsDirty itself changes.
            if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == "IsDirty") 
            {
                NotifyPropertyChanged("IsDirty");
            }
        }
    }
}
