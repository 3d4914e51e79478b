/*
 * Models one wizard step: a name, a step number, the command that runs it, and the IsFirst and
 * IsSelected flags a view can bind to. Every setter compares against the stored value and calls
 * NotifyPropertyChanged with the property name only when it differs, so assigning the same value
 * raises nothing.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Markup;
using OBVATO.Core;
using OBVATO.Core.Interfaces;
using OBVATO.Utilities;
using JCProgress = OBVATO.Core.Types.JCProgress;

namespace OBVATO.Core.UI
{
	/// <summary>
	/// 
	/// </summary>
	public class JCStandardWizardItemModel : JCBaseModel, IJCWizardItem, IJCExecutableItem
	{
		private ICommand m_DoCommand;
		private string m_Name;
		private int m_Number;
		private bool m_IsFirst;
		private bool m_IsSelected;

		/// <summary>
		/// 
		/// </summary>
		/// <param name="name"></param>
		/// <param name="number"></param>
		/// <param name="command"></param>
		/// <param name="isfirst"></param>
		public JCStandardWizardItemModel(string name, int number, ICommand command, bool isfirst = false)
		{
			// The constructor goes through the setters, so only values that differ from the field
			// defaults call NotifyPropertyChanged; a false isfirst or a zero number raises
			// nothing.
			DoCommand = command;
			Name = name;
			Number = number;
			IsFirst = isfirst;
		}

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
				if(m_DoCommand != value)
				{
					m_DoCommand = value;
					NotifyPropertyChanged("DoCommand");
				}
			}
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
				// Strings compare by value here, so assigning an equal string held in a different
				// instance raises nothing.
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
		public int Number
		{
			get
			{
				return m_Number;
			}
			set
			{
				if (m_Number != value)
				{
					m_Number = value;
					NotifyPropertyChanged("Number");
				}
			}
		}

		public bool IsFirst
		{
			get
			{
				return m_IsFirst;
			}
			set
			{
				if (m_IsFirst != value)
				{
					m_IsFirst = value;
					NotifyPropertyChanged("IsFirst");
				}
			}
		}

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
	}
}
