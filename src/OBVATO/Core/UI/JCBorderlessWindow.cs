using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace OBVATO.Core.UI
{
	/// <summary>
	/// A window without the system frame (message boxes, small input dialogs, spinner): it is
	/// moved by dragging anywhere on it and closed by its own close command, which a derived
	/// window can refuse (OnCanCloseWindow) or extend (OnCloseWindow).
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

		/// <summary>
		/// The close command is bound once the window is built, unless the derived window bound it
		/// itself.
		/// </summary>
		protected override void OnSourceInitialized(EventArgs e)
		{
			base.OnSourceInitialized(e);
			if (!CommandBindings.OfType<CommandBinding>().Any(x => x.Command == SystemCommands.CloseWindowCommand))
			{
				CommandBindings.Add(new CommandBinding(SystemCommands.CloseWindowCommand, OnCloseWindow, OnCanCloseWindow));
			}
		}

		protected virtual void OnCanCloseWindow(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = true;
		}

		protected virtual void OnCloseWindow(object target, ExecutedRoutedEventArgs e)
		{
			SystemCommands.CloseWindow(this);
		}

		private void JCBorderlessWindow_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			// DragMove throws unless the left button is down.
			if (e.ButtonState == MouseButtonState.Pressed)
				DragMove();
		}
	}
}
