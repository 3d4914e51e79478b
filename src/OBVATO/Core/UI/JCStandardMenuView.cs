using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Data;
using OBVATO.Utilities;
using OBVATO.Core.DataObjects;

namespace OBVATO.Core.UI
{
	/// <summary>
	/// 
	/// </summary>
	public class JCStandardMenuView : JCCoreView, IJCTreeViewItem, IJCExecutableItem, IJCToolbarMenu, IJCTileMenu
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="JCStandardMenuView"/> class.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <param name="icon">The icon.</param>
		/// <param name="context">The context.</param>
		/// <param name="containerModel">The container model.</param>
		/// <param name="featureId">The feature id.</param>

		public JCStandardMenuView(string name, JCIcon icon, Context context, ContainerModel containerModel,int featureId = 0) : base(context, new JCContainerManager(containerModel))
		{
			Name = name;
			Icon = icon;
			// Opening this item goes through OpenItem; the trailing arguments are passed as given.
			DoCommand = new NamedRelayCommand(Name, x => OpenItem(x), null, featureId, 1);
		}

		/// <summary>
		/// 
		/// </summary>
		/// <returns></returns>
		protected override FrameworkElement GetDefaultControl()
		{
			if (DefaultControlView != null)
				return DefaultControlView(this);

			return base.GetDefaultControl();
		}

		#region OpenItem Methods

		/// <summary>
		/// Opens the specified parameter.
		/// </summary>
		/// <param name="parameter">The parameter.</param>
		public virtual void OpenItem(object parameter)
		{
			IsSelected = true;
			// Each open flips the expanded state, so a second click collapses the tree node.
			IsExpanded = !IsExpanded;
			// Once the manager has history, opening again only refreshes the current top content;
			// ControlView is pushed only on the first open.
			if (ContainerManager.CanRefreshContent())
			{
				ContainerManager.RefreshContent();
				return;
			}

		    ContainerManager.SetContent(ControlView);
		}
		#endregion

		#region Properties

		/// <summary>
		/// 
		/// </summary>
		private bool m_IsSelected;

		/// <summary>
		/// Gets or sets a value indicating whether this instance is selected.
		/// </summary>
		/// <value>
		///   <c>true</c> if this instance is selected; otherwise, <c>false</c>.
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
		/// 
		/// </summary>
		private bool m_IsExpanded;

		/// <summary>
		/// Gets or sets a value indicating whether this instance is expanded.
		/// </summary>
		/// <value>
		/// 	<c>true</c> if this instance is expanded; otherwise, <c>false</c>.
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

		#region Toolbar Methods and properties

		/// <summary>
		/// 
		/// </summary>
		private ObservableCollection<IJCExecutableItem> m_LeftToolbarItems;

		/// <summary>
		/// 
		/// </summary>
		public ObservableCollection<IJCExecutableItem> LeftToolbarItems
		{
			get
			{
				if (m_LeftToolbarItems == null)
					m_LeftToolbarItems = new ObservableCollection<IJCExecutableItem>();
				return m_LeftToolbarItems;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		private ObservableCollection<IJCExecutableItem> m_RightToolbarItems;

		/// <summary>
		/// 
		/// </summary>
		public ObservableCollection<IJCExecutableItem> RightToolbarItems
		{
			get
			{
				if (m_RightToolbarItems == null)
					m_RightToolbarItems = new ObservableCollection<IJCExecutableItem>();
				return m_RightToolbarItems;
			}
		}

		#endregion

		#region Tiles Methods and Properties

		/// <summary>
		/// 
		/// </summary>
		private ObservableCollection<IJCExecutableItem> m_TilesViewItems;

		/// <summary>
		/// Gets the tiles.
		/// </summary>
		/// <value>
		/// The tiles.
		/// </value>
		public ObservableCollection<IJCExecutableItem> TilesViewItems
		{
			get
			{
				if (m_TilesViewItems == null)
				{
					m_TilesViewItems = new ObservableCollection<IJCExecutableItem>();
					// Tiles whose command cannot execute with a null parameter are hidden; tiles
					// without a command always show. The filter runs again only when the view is
					// refreshed, not when CanExecute changes.
					System.Windows.Data.CollectionViewSource.GetDefaultView(m_TilesViewItems).Filter = x => (x as IJCExecutableItem).DoCommand != null ? (x as IJCExecutableItem).DoCommand.CanExecute(null) : true;
				}
				return m_TilesViewItems;
			}
		}

		#endregion

		#region Tree Methods and Properties

		/// <summary>
		/// 
		/// </summary>
		private ObservableCollection<IJCExecutableItem> m_SubTreeViewItems;

		/// <summary>
		/// Gets sub tile items.
		/// </summary>
		/// <value>
		/// The sub tile items.
		/// </value>
		public ObservableCollection<IJCExecutableItem> SubTreeViewItems
		{
			get
			{
				if (m_SubTreeViewItems == null)
					m_SubTreeViewItems = new ObservableCollection<IJCExecutableItem>();
				return m_SubTreeViewItems;
			}
		}
		#endregion

		/// <summary>
		/// Gets the Name.
		/// </summary>
		/// <value>The name.</value>
		public string Name
		{
			get;
			set;
		}

		/// <summary>
		/// 
		/// </summary>
		public object Icon
		{
			get;
			set;
		}

		/// <summary>
		/// 
		/// </summary>
		public ICommand DoCommand
		{
			get;
			set;
		}

		/// <summary>
		/// Gets set the Default Control
		/// </summary>
		public Func<JCStandardMenuView, FrameworkElement> DefaultControlView { get; set; }
		#endregion
	}
}
