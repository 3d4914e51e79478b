using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;

namespace OBVATO.Core.UI
{
	/// <summary>
	/// 
	/// </summary>
	public abstract class JCCreateMenu : JCCoreView, IJCTileItem, IJCExecutableItem, IJCToolbarItem, IJCTileMenu
	{
		private ObservableCollection<IJCExecutableItem> m_TilesViewItems;

		/// <summary>
		/// Initializes a new instance of the <see cref="JCCreateMenu"/> class.
		/// </summary>
		/// <param name="context">The context.</param>
		public JCCreateMenu(Context context) : base(context, null)
		{
			// Set in the constructor through a virtual call, so an override of
			// GetCreateButtonControl runs before the derived constructor body.
			this.ToolBarItemControl = GetCreateButtonControl();
		}

		/// <summary>
		/// True if the user can create more than one object in the same operation.
		/// </summary>
		public bool MultiSelect { get; set; }

		/// <summary>
		/// 
		/// </summary>
		/// <returns></returns>
		protected override FrameworkElement GetDefaultControl()
		{
			return new JCTilesControl() { DataContext = this };
		}

		/// <summary>
		/// Gets the create button control.
		/// </summary>
		/// <returns></returns>
		protected virtual FrameworkElement GetCreateButtonControl()
		{
			JCButton addButton = new JCButton
									{
										ToolTip = UIStrings.ToolTipAdd
									};
			// The command is bound by name, so the button tracks later DoCommand assignments
			// through the change notice in its setter.
			addButton.SetBinding(JCButton.CommandProperty, new Binding("DoCommand"));
			addButton.Style = JCCoreControl.ResourceDictionary["AddButton"] as Style;
			return addButton;
		}

		/// <summary>
		/// Gets the tiles view items.
		/// </summary>
		/// <value>
		/// The tiles view items.
		/// </value>
		public ObservableCollection<IJCExecutableItem> TilesViewItems
		{
			get
			{
				if (m_TilesViewItems == null)
					m_TilesViewItems = new ObservableCollection<IJCExecutableItem>();
				return m_TilesViewItems;
			}
		}

		#region IJCTileItem Members

		/// <summary>
		/// Gets the create tile.
		/// </summary>
		/// <value>
		/// The tile.
		/// </value>
		public FrameworkElement TileControl
		{
			// Each read builds a new tile control; the setter discards its value.
			get { return new JCNewBusinessObjectTileControl { DataContext = this }; }
			set {  }
		}

		/// <summary>
		/// 
		/// </summary>
		public object CreatedObject { get; set; }
		#endregion

		/// <summary>
		/// Holds the results when MultiSelect allows several objects; CreatedObject holds a single
		/// one.
		/// </summary>
		public IEnumerable<object> CreatedObjects{ get; set; }

		/// <summary>
		/// 
		/// </summary>
		private System.Windows.Input.ICommand m_DoCommand;

		/// <summary>
		/// 
		/// </summary>
		public ICommand DoCommand
		{
			get
			{
				return m_DoCommand;
			}
			set
			{
				if (m_DoCommand != value)
				{
					m_DoCommand = value;
					NotifyPropertyChanged("DoCommand");
				}
			}
		}
		#region IJCToolbarItem Members

		/// <summary>
		/// Gets or sets the create button.
		/// </summary>
		/// <value>
		/// The create button.
		/// </value>
		public FrameworkElement ToolBarItemControl { get; set; }
		#endregion
	}
}
