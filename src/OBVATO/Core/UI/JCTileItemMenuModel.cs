/*
 * Models a tile that opens a menu view: running its command puts this view's ControlView into the
 * container manager as content. Its right toolbar starts with a button that returns to the first
 * content in history, and both toolbar lists are created on first read.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;

namespace OBVATO.Core.UI
{
	/// <summary>
	/// 
	/// </summary>
	public class JCTileItemMenuModel : JCCoreView, IJCTileItem, IJCExecutableItem, IJCToolbarMenu
	{
		/// <summary>
		/// 
		/// </summary>
		/// <param name="name"></param>
		/// <param name="context"></param>
		/// <param name="containerManager"></param>
		public JCTileItemMenuModel(string name, Context context, JCContainerManager containerManager = null) : base(context, containerManager)
		{
			Name = name;
			// Reading RightToolbarItems here creates the list, so the back-to-first button is
			// always its first item.
			RightToolbarItems.Add(new JCExecuteFirstCommandModel(containerManager));
			// The lambda reads ContainerManager and ControlView each time the command runs, not at
			// construction; SetContent refreshes instead of pushing when that view is already on
			// top of the history.
			DoCommand = new RelayCommand(x => { ContainerManager.SetContent(ControlView); });
		}

		private string m_Name;

		/// <summary>
		/// 
		/// </summary>
		public string Name
		{
			get
			{
				return m_Name;
			}
			set
			{
				if (m_Name != value)
				{
					m_Name = value;
					NotifyPropertyChanged("Name");
				}
			}
		}

		private object m_Icon;

		/// <summary>
		/// 
		/// </summary>
		public object Icon
		{
			get
			{
				return m_Icon;
			}
			set
			{
				if (m_Icon != value)
				{
					m_Icon = value;
					NotifyPropertyChanged("Icon");
				}
			}
		}

		/// <summary>
		/// 
		/// </summary>
		private FrameworkElement m_TileControl;

		/// <summary>
		/// 
		/// </summary>
		public FrameworkElement TileControl
		{
			get
			{
				// Once built or assigned, the same tile control is returned; setting it to null
				// makes the next read build a fresh JCSimpleTileControl bound to this model.
				if(m_TileControl == null)
				{
					m_TileControl = new JCSimpleTileControl() { DataContext = this };
				}
				return m_TileControl;
			}
			set
			{
				if (m_TileControl != value)
				{
					m_TileControl = value;
					NotifyPropertyChanged("TileControl");
				}
			}
		}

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

		/// <summary>
		/// 
		/// </summary>
		public ICommand DoCommand { get; set; }
	}
}
