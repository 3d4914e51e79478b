/*
 * Holds a plain tile's name, icon style, tile control and command, each stored in a field and
 * reported through NotifyPropertyChanged when a different value is set.
 */
using System.Windows;
using System.Windows.Input;
using OBVATO.Utilities;

namespace OBVATO.Core.UI
{
	/// <summary>
	/// 
	/// </summary>
	public class JCTileItemModel : JCBaseModel, IJCTileItem, IJCExecutableItem
	{
		private string m_Name;
		private Style m_IconStyle;
		private FrameworkElement m_TileControl;
		private ICommand m_DoCommand;

		public JCTileItemModel()
		{
		}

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

		/// <summary>
		/// 
		/// </summary>
		public Style IconStyle
		{
			get
			{
				return m_IconStyle;
			}
			set
			{
				if (m_IconStyle != value)
				{
					m_IconStyle = value;
					NotifyPropertyChanged("IconStyle");
				}
			}
		}

		/// <summary>
		/// TileControl and DoCommand are virtual and have no default, so both stay null until set
		/// or overridden.
		/// </summary>
		public virtual FrameworkElement TileControl
		{
			get
			{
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

		public virtual ICommand DoCommand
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
	}
}
