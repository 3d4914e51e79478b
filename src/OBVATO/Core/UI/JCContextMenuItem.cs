/*
 * Describes one context-menu entry: its text, an optional command and a list of nested entries of
 * the same type.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Interactivity;


namespace OBVATO.Core.UI
{
	/// <summary>
	/// 
	/// </summary>
	public class JCContextMenuItem : OBVATO.Utilities.JCBaseModel
	{
		/// <summary>
		/// 
		/// </summary>
		/// <param name="item"></param>
		public JCContextMenuItem(string item)
		{
			Text = item;
			// Children has a private setter, so this list, created here, is the one that callers
			// fill.
			Children = new List<JCContextMenuItem>();
		}

		/// <summary>
		/// 
		/// </summary>
		public string Text { get; set; }

		/// <summary>
		/// 
		/// </summary>
		public List<JCContextMenuItem> Children { get; private set; }


		/// <summary>
		/// 
		/// </summary>
		public System.Windows.Input.ICommand Command { get; set; }
	}
}
