using System.Windows;
using System.Windows.Input;

namespace OBVATO.Core.UI
{
	/// <summary>
	/// A window without the system frame (message boxes, small input dialogs, spinner): it is
	/// moved by dragging anywhere on it and closed by its own buttons.
	/// </summary>
	public class JCBorderlessWindow : JCCoreWindow
	{
		public JCBorderlessWindow()
		{
			WindowStyle = WindowStyle.None;
			ResizeMode = ResizeMode.NoResize;
			ShowInTaskbar = false;
			MouseLeftButtonDown += JCBorderlessWindow_MouseLeftButtonDown;
		}

		private void JCBorderlessWindow_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			// DragMove throws unless the left button is down.
			if (e.ButtonState == MouseButtonState.Pressed)
				DragMove();
		}
	}
}
