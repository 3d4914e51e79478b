/*
 * Abstract base for the entries of a share category's tree menu. Each entry holds a display name,
 * selection and expansion state that raise change notifications, and four lazily created item
 * collections. Its DoCommand selects the entry, toggles its expansion, and then either refreshes
 * the container's content or puts this entry's view into it. Subclasses supply that view, and each
 * one sets its DataContext from ShareCategoryModel.
 */
using System.Collections.ObjectModel;
using System.Windows;
using OBVATO.Core.UI;
using OBVATO.Core.UI.Methods;
using OBVATO.Core.DataObjects;


namespace OBVATO.Business.UI
{
    public abstract class JCShareCategoryBaseMenuItem
        : JCCoreView, IJCTreeViewItem
    {
        #region Fields
        private bool m_IsSelected;
        private bool m_IsExpanded;

        private ObservableCollection<IJCExecutableItem> m_LeftToolbarItems;
        private ObservableCollection<IJCExecutableItem> m_RightToolbarItems;
        private ObservableCollection<IJCExecutableItem> m_TilesViewItems;
        private ObservableCollection<IJCExecutableItem> m_SubTreeViewItems;

        #endregion

        #region Constructors

        /// <summary>
        /// Name is fixed at construction. DoCommand is wired here, so every subclass shares the
        /// same click behaviour.
        /// </summary>
        public JCShareCategoryBaseMenuItem(string name, Context context, JCContainerManager containerManager = null)
            : base(context, containerManager)
        {
            this.Name = name;
            this.DoCommand = new RelayCommand(x => Do(x));
        }

        #endregion

        #region Properties

        /// <summary>
        /// Must be set before the view is first built, because the subclasses read it in
        /// GetDefaultControl.
        /// </summary>
        public JCShareCategoryModel ShareCategoryModel { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// When the container can refresh, it refreshes its current content and this entry's
        /// ControlView is not pushed. SetContent runs only when refresh is not possible.
        /// </summary>
        private void Do(object parameter)
        {
            this.IsSelected = true;
            // Each invocation flips expansion, so a second click collapses an entry that the first
            // click expanded.
            this.IsExpanded = !this.IsExpanded;
            if (this.ContainerManager.CanRefreshContent())
                this.ContainerManager.RefreshContent();
            else
                this.ContainerManager.SetContent(this.ControlView);
        }

        #endregion

        #region IJCTreeViewItem Members

        public bool IsSelected
        {
            get { return m_IsSelected; }
            set
            {
                // Notification is raised only on an actual change, so setting the same value again
                // is silent.
                if (m_IsSelected != value)
                {
                    m_IsSelected = value;
                    this.NotifyPropertyChanged("IsSelected");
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
                    this.NotifyPropertyChanged("IsExpanded");
                }
            }
        }

        /// <summary>
        /// Created on first access and never null. The same instance is then returned every time,
        /// so bindings keep seeing one collection.
        /// </summary>
        public ObservableCollection<IJCExecutableItem> LeftToolbarItems
        {
            get
            {
                if (this.m_LeftToolbarItems == null)
                {
                    this.m_LeftToolbarItems = new ObservableCollection<IJCExecutableItem>();
                }
                return this.m_LeftToolbarItems;
            }
        }

        public ObservableCollection<IJCExecutableItem> RightToolbarItems
        {
            get
            {
                if (this.m_RightToolbarItems == null)
                {
                    this.m_RightToolbarItems = new ObservableCollection<IJCExecutableItem>();
                }
                return this.m_RightToolbarItems;
            }
        }

        public ObservableCollection<IJCExecutableItem> TilesViewItems
        {
            get
            {
                if (this.m_TilesViewItems == null)
                {
                    this.m_TilesViewItems = new ObservableCollection<IJCExecutableItem>();
                }
                return this.m_TilesViewItems;
            }
        }

        public ObservableCollection<IJCExecutableItem> SubTreeViewItems
        {
            get
            {
                if (this.m_SubTreeViewItems == null)
                {
                    this.m_SubTreeViewItems = new ObservableCollection<IJCExecutableItem>();
                }
                return this.m_SubTreeViewItems;
            }
        }

        /// <summary>
        /// Plain auto-properties that raise no change notification, so later changes are not
        /// announced to bindings.
        /// </summary>
        public string Name { get; set; }
        public object Icon { get; set; }
        public System.Windows.Input.ICommand DoCommand { get; set; }

        #endregion
    }
}
