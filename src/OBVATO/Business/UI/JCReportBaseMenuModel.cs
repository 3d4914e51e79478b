/*
 * Base for the report entries of a corporation. One object serves as a tree node, a tile and a
 * toolbar menu. Its default command selects the node, toggles its expansion, and then either
 * refreshes the container's content or shows this view's control in it. Subclasses may override Do
 * and CanDo, or replace DoCommand completely. The collections are created on first read, and the
 * tile control is rebuilt on each read.
 */
using System.Windows;
using System.Windows.Input;
using System.Collections.ObjectModel;

using OBVATO.Core;
using OBVATO.Core.UI;
using OBVATO.Core.Types;
using OBVATO.Core.Tools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Utilities;
using OBVATO.Core.Unity;


namespace OBVATO.Business.UI
{
    public abstract class JCReportBaseMenuModel
        : JCCoreView, IJCTreeViewItem, IJCExecutableItem, IJCTileItem, IJCToolbarMenu
    {
        #region Fields

        private bool m_IsSelected;
        private bool m_IsExpanded;
        private ObservableCollection<IJCExecutableItem> m_LeftToolbarItems;
        private ObservableCollection<IJCExecutableItem> m_RightToolbarItems;

        #endregion

        #region contructors

        /// <summary>
        /// The name goes to Name; the corporation model stays public because views bind to it.
        /// </summary>
        public JCReportBaseMenuModel(JCCorporationInfoModel corporationInfoModel, string name, Context context, JCContainerManager containerManager = null)
            : base(context, containerManager)
        {
            Name = name;       
            CorporationInfoModel = corporationInfoModel;
            // The lambdas call the virtual Do and CanDo, so overrides in subclasses take effect
            // through this command.
            DoCommand = new RelayCommand(
                x => this.Do(x),
                x => this.CanDo(x));
        }

        #endregion

        #region properties

        //Cette propriété doit rester public puisque nous l'utilisons dans la view.
        public JCCorporationInfoModel CorporationInfoModel { get; set; }

        #endregion

        #region methods

        /// <summary>
        /// Running the item selects it and flips its expansion on every call, so two runs in a row
        /// collapse the node again.
        /// </summary>
        protected virtual void Do(object parameter)
        {
            this.IsSelected = true;
            this.IsExpanded = !this.IsExpanded;
            // When the container can refresh its current content, that refresh is used and this
            // view's control is not set.
            if (this.ContainerManager.CanRefreshContent())
            {
                this.ContainerManager.RefreshContent();
                return;
            }

			this.ContainerManager.SetContent(this.ControlView);
        }

        /// <summary>
        /// By default the command is always enabled; subclasses override this to add a condition.
        /// </summary>
        protected virtual bool CanDo(object parameter)
        {
			return true;
		}

        #endregion

        #region IJCTreeViewModel Implementation

        public bool IsSelected
        {
            get
            {
                return m_IsSelected;
            }
            set
            {
                // A change notice is raised only on an actual change, so setting the same value
                // fires no binding update.
                if (m_IsSelected != value)
                {
                    m_IsSelected = value;
                    this.NotifyPropertyChanged("IsSelected");
                }
            }
        }

        public bool IsExpanded
        {
            get
            {
                return m_IsExpanded;
            }
            set
            {
                // This follows the same rule as IsSelected; Do relies on it to flip the state and
                // notify once.
                if (m_IsExpanded != value)
                {
                    m_IsExpanded = value;
                    this.NotifyPropertyChanged("IsExpanded");
                }
            }
        }


        public System.Collections.ObjectModel.ObservableCollection<OBVATO.Core.UI.IJCExecutableItem> LeftToolbarItems
        {
            get
            {
                // The list is created on first read, so callers never get null and can add items
                // straight away.
                if (m_LeftToolbarItems == null)
                    m_LeftToolbarItems = new ObservableCollection<IJCExecutableItem>();
                return m_LeftToolbarItems;
            }
        }

        public System.Collections.ObjectModel.ObservableCollection<OBVATO.Core.UI.IJCExecutableItem> RightToolbarItems
        {
            get
            {
                // Like the left toolbar, this starts empty and stays the same instance from then
                // on.
                if (m_RightToolbarItems == null)
                    m_RightToolbarItems = new ObservableCollection<IJCExecutableItem>();
                return m_RightToolbarItems;
            }
        }

        #endregion

        #region IJCTileItem
        private ObservableCollection<IJCExecutableItem> m_TilesViewItems;
        private ObservableCollection<IJCExecutableItem> m_SubTreeViewItems;


        public ObservableCollection<IJCExecutableItem> TilesViewItems
        {
            get
            {
                // The tiles list is created lazily and never reset.
                if (m_TilesViewItems == null)
                    m_TilesViewItems = new ObservableCollection<IJCExecutableItem>();
                return m_TilesViewItems;
            }
        }

        public ObservableCollection<IJCExecutableItem> SubTreeViewItems
        {
            get
            {
                // The sub-tree items are created lazily and start empty, so a new entry has no
                // children.
                if (m_SubTreeViewItems == null)
                    m_SubTreeViewItems = new ObservableCollection<IJCExecutableItem>();
                return m_SubTreeViewItems;
            }
        }

        public FrameworkElement TileControl
        {
            get
            {
                // Each read builds a new tile control bound to this object, so no control instance
                // is shared.
                return new JCSimpleTileControl() { DataContext = this };
            }

            // Assigned values are ignored; the tile control always comes from the getter.
            set
            {
            }
        }
        #endregion

        #region IJCExxecutableItem implementation

        public string Name
        {
            get; set;
        }

        public object Icon
        {
            get; set;
        }

        /// <summary>
        /// The constructor sets this; subclasses may replace it, and the base Do and CanDo are then
        /// bypassed.
        /// </summary>
        public ICommand DoCommand
        {
            get;set;
        }

        #endregion





    }
}
