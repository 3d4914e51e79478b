using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace OBVATO.Core.UI
{
	/// <summary>
	/// A box for an amount of money: a decimal shown with two decimals. FocusOnLoad gives it the
	/// keyboard focus, its text selected, as soon as it can take it.
	/// </summary>
	public class JCAmountBoxControl : JCDecimalBox
	{
		public JCAmountBoxControl()
		{
			FormatExpression = "N2";
		}

		/// <summary>
		/// Focuses the box once it is shown (at once when it already is), with its text selected so
		/// that typing replaces it.
		/// </summary>
		public void FocusOnLoad()
		{
			if (IsLoaded)
			{
				Dispatcher.BeginInvoke(new Action(FocusAndSelect), DispatcherPriority.Input);
			}
			else
			{
				RoutedEventHandler handler = null;
				handler = (s, e) =>
				{
					Loaded -= handler;
					Dispatcher.BeginInvoke(new Action(FocusAndSelect), DispatcherPriority.Input);
				};
				Loaded += handler;
			}
		}

		private void FocusAndSelect()
		{
			Focus();
			Keyboard.Focus(this);
			SelectAll();
		}
	}
}
