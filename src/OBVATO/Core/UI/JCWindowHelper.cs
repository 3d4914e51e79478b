using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;

namespace OBVATO.Core.UI
{
	/// <summary>
	/// Finds the window that new dialogs are to be owned by.
	/// </summary>
	public static class JCWindowHelper
	{
		[DllImport("user32.dll")]
		private static extern IntPtr GetActiveWindow();

		/// <summary>
		/// The active window of the program, else its main window; null when the program has no
		/// WPF application (an Office add-in) or no window is shown.
		/// </summary>
		public static Window GetActiveWndow()
		{
			Application application = Application.Current;
			if (application == null || !application.Dispatcher.CheckAccess())
				return null;

			Window active = application.Windows.OfType<Window>().FirstOrDefault(x => x.IsActive);
			if (active == null && application.MainWindow != null && application.MainWindow.IsLoaded)
				active = application.MainWindow;
			return active;
		}

		/// <summary>
		/// The native handle of the active window of this thread (the host's window in an add-in).
		/// </summary>
		public static IntPtr GetActiveIntPtr()
		{
			return GetActiveWindow();
		}
	}
}
