/*
 * Abstract base for a search entry that can appear as a tile, a toolbar button and an executable
 * item over a collection model. Derived classes supply ExecuteSearch, may narrow CanExecuteSearch,
 * set AllowSearch and assign DoCommand. The toolbar button is built in the constructor and binds
 * its Command to DoCommand, so a command assigned later reaches the button through the DoCommand
 * change notification.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using OBVATO.Utilities;

namespace OBVATO.Core.UI
{
    public abstract class JCSearchModel : JCCoreView, IJCTileItem, IJCExecutableItem, IJCToolbarItem, IJCToolbarMenu
    {
        private JCCollectionView m_CollectionModel;
        private RelayCommand m_SearchCommand;

        #region Constructor

        /// <summary>
        /// The context comes from the collection model, or is null when none is given.
        /// GetSearchButtonControl is virtual and called here, so an override runs before the
        /// derived constructor's body.
        /// </summary>
        public JCSearchModel(JCCollectionView collectionModel)
            : base(collectionModel?.Context, null)
        {
            m_CollectionModel = collectionModel;
            ToolBarItemControl = GetSearchButtonControl();
            ContainerManager.CanCloseParentWindow = true;
        }

        #endregion

        #region Public properties

        public JCCollectionView CollectionModel
        {
            get
            {
                return m_CollectionModel;
            }
            set
            {
                if (m_CollectionModel != value)
                {
                    m_CollectionModel = value;
                    NotifyPropertyChanged("CollectionModel");
                }
            }
        }

        #endregion

        #region Search

        public bool AllowSearch { get; protected set; }

        /// <summary>
        /// Created on first read and reused; it routes to ExecuteSearch and CanExecuteSearch.
        /// </summary>
        public ICommand SearchCommand
        {
            get
            {
                if (m_SearchCommand == null)
                {
                    m_SearchCommand = new RelayCommand((x) => ExecuteSearch(x), (x) => CanExecuteSearch(x));
                }
                return m_SearchCommand;
            }
        }

        protected abstract void ExecuteSearch(object parameter);
        

        /// <summary>
        /// Searching is allowed by default.
        /// </summary>
        protected virtual bool CanExecuteSearch(object parameter)
        {
            return true;
        }

        #endregion

        #region IJCItem

        /// <summary>
        /// Each read returns a new tile control bound to this model, and assigned values are
        /// ignored.
        /// </summary>
        public FrameworkElement TileControl { 
            get
            {
                return new JCSearchTileControl() { DataContext = this };
            }
            set {}
        }

        #endregion
        #region IJCToobarMenu

        private ObservableCollection<IJCExecutableItem> m_LeftToolbarItems;
        private ObservableCollection<IJCExecutableItem> m_RightToolbarItems;
        private ObservableCollection<IJCExecutableItem> m_SubTreeViewItems;

        /// <summary>
        /// Each toolbar list is created on first read and then reused, so these getters never
        /// return null.
        /// </summary>
        public ObservableCollection<IJCExecutableItem> LeftToolbarItems
        {
            get
            {
                if (m_LeftToolbarItems == null)
                {
                    m_LeftToolbarItems = new ObservableCollection<IJCExecutableItem>();
                }
                return m_LeftToolbarItems;
            }
        }

        public ObservableCollection<IJCExecutableItem> RightToolbarItems
        {
            get
            {
                if (m_RightToolbarItems == null)
                {
                    m_RightToolbarItems = new ObservableCollection<IJCExecutableItem>();
                }
                return m_RightToolbarItems;
            }
        }

        public ObservableCollection<IJCExecutableItem> SubTreeViewItems
        {
            get
            {
                if (m_SubTreeViewItems == null)
                {
                    m_SubTreeViewItems = new ObservableCollection<IJCExecutableItem>();
                }
                return m_SubTreeViewItems;
            }
        }
        #endregion
        #region IJCExecutableitem
        private ICommand m_DoCommand;

        /// <summary>
        /// Depends only on AllowSearch and ignores the parameter.
        /// </summary>
        protected bool CanDo(object parameter)
        {
            return AllowSearch;
        }

        public ICommand DoCommand
        {
            get
            {
                return m_DoCommand;
            }
            set
            {
                // Raises the change only for a different command; the search button's binding
                // listens to it.
                if (m_DoCommand != value)
                {
                    m_DoCommand = value;
                    NotifyPropertyChanged("DoCommand");
                }
            }
        }
        #endregion
        #region IJCToolbarItem
        public FrameworkElement ToolBarItemControl { get; set; }

        /// <summary>
        /// Creates a button with the search style whose Command follows this model's DoCommand.
        /// </summary>
        protected virtual FrameworkElement GetSearchButtonControl()
        {
            JCButton button = new JCButton();
            button.ToolTip = UIStrings.ToolTipSearch;
            button.SetBinding(Button.CommandProperty, new Binding("DoCommand") { Source = this });
            button.Style = JCCoreControl.ResourceDictionary["SearchButton"] as Style;
            return button;
        }
        #endregion        
    }    
}
