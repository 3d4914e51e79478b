/*
 * Wraps a toolbar control, usually a styled JCButton, together with the command it runs, and
 * passes no context or container manager to the JCCoreView base. The three constructors differ in
 * how the button gets its command: a direct ICommand with an optional parameter, a binding path
 * resolved against a given data context, or a ready-made control.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using OBVATO.Utilities;
using OBVATO.Core.DataObjects;

namespace OBVATO.Core.UI
{
	/// <summary>
	/// 
	/// </summary>
	public class JCStandardToolbarItemModel : JCCoreView, IJCToolbarItem, IJCExecutableItem
	{
		/// <summary>
		/// 
		/// </summary>
		/// <param name="command"></param>
		/// <param name="tooltip"></param>
		/// <param name="buttonStyle"></param>
		/// <param name="commandParameter"></param>

		public JCStandardToolbarItemModel(Style buttonStyle, ICommand command, string tooltip = "", object commandParameter = null) : base(null, null)
		{
			DoCommand = command;
			ToolBarItemControl = GetStandardButtonControl(buttonStyle, command, tooltip, commandParameter);
		}

		public JCStandardToolbarItemModel(Style buttonStyle, string commandBinding, object dataContext, string tooltip = "") : base(null, null)
		{
			// With a binding path the command lives on the data context, so DoCommand stays null
			// here.
			DoCommand = null;
			ToolBarItemControl = GetStandardButtonControl(buttonStyle, commandBinding, tooltip);
			// The binding path is resolved against this DataContext, so the button's command comes
			// from that object.
			ToolBarItemControl.DataContext = dataContext;
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="control"></param>
		/// <param name="command"></param>
		public JCStandardToolbarItemModel(FrameworkElement control, ICommand command = null) : base(null, null)
		{
			// Here the caller supplies the control; the command is only recorded in DoCommand and
			// is not attached to the control.
			DoCommand = command;
			ToolBarItemControl = control;
		}

		#region IJCToolbarItem Implementation
		public ICommand DoCommand { get; set; }

		/// <summary>
		/// Gets or sets the toolbar control.
		/// </summary>
		/// <value>
		/// The toolbar control.
		/// </value>
		public FrameworkElement ToolBarItemControl { get; set; }
		#endregion

		private FrameworkElement GetStandardButtonControl(Style buttonStyle, ICommand command, string tooltip = "", object commandParameter = null)
		{
			return new JCButton
						{
							ToolTip = tooltip,
							Command = command,
							Style = buttonStyle,
							CommandParameter = commandParameter
						};
		}

		private FrameworkElement GetStandardButtonControl(Style buttonStyle, string commandBinding, string tooltip = "")
		{
			JCButton newButton =  new JCButton
			{
				ToolTip = tooltip
			};
            
			Binding binding = new Binding(commandBinding);
			newButton.SetBinding(JCButton.CommandProperty, binding);
			newButton.Style = buttonStyle;
			return newButton;

		}
	}
}
