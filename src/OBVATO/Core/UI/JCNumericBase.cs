using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace OBVATO.Core.UI
{
	/// <summary>
	/// Base of the numeric text boxes: numbers are right aligned and the whole value is selected
	/// when the box is entered, so typing replaces it.
	/// </summary>
	public abstract class JCNumericBase : TextBox
	{
		protected JCNumericBase()
		{
			HorizontalContentAlignment = HorizontalAlignment.Right;
		}

		protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
		{
			base.OnGotKeyboardFocus(e);
			SelectAll();
		}
	}
}
