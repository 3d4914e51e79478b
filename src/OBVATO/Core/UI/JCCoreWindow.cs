using System;
using System.Runtime.InteropServices;
using System.Windows;

namespace OBVATO.Core.UI
{
	/// <summary>
	/// Base window of the program: hosts a view with its data context and title, shows the icon
	/// style and the status bar that the views bind, and keeps the result of a window closed while
	/// shown non-modally.
	/// </summary>
	public class JCCoreWindow : Window
	{
		#region Win32

		/// <summary>
		/// A window rectangle in screen pixels, as GetWindowRect fills it.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		public struct RECT
		{
			public int left;
			public int top;
			public int right;
			public int bottom;

			public int Width
			{
				get { return right - left; }
			}

			public int Height
			{
				get { return bottom - top; }
			}
		}

		[DllImport("user32.dll", SetLastError = true)]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool GetWindowRect(IntPtr hWnd, ref RECT lpRect);

		#endregion

		#region Dependency properties

		/// <summary>
		/// The style of the icon shown in the window's title area.
		/// </summary>
		public static readonly DependencyProperty JCIconPathProperty =
			DependencyProperty.Register("JCIconPath", typeof(Style), typeof(JCCoreWindow), new PropertyMetadata(null));

		/// <summary>
		/// What the status bar at the bottom of the window shows (bound by the views, e.g. to the
		/// tracking info of the edited object).
		/// </summary>
		public static readonly DependencyProperty JCStatusBarProperty =
			DependencyProperty.Register("JCStatusBar", typeof(object), typeof(JCCoreWindow), new PropertyMetadata(null));

		public Style JCIconPath
		{
			get { return (Style)GetValue(JCIconPathProperty); }
			set { SetValue(JCIconPathProperty, value); }
		}

		public object JCStatusBar
		{
			get { return GetValue(JCStatusBarProperty); }
			set { SetValue(JCStatusBarProperty, value); }
		}

		#endregion

		public JCCoreWindow()
		{
			WindowStartupLocation = WindowStartupLocation.CenterOwner;
		}

		/// <summary>
		/// The result of a window that was closed while shown non-modally, where DialogResult
		/// cannot be set.
		/// </summary>
		public bool? JCDialogResult { get; set; }

		/// <summary>
		/// Shows the content in this window and waits until it is closed. Returns the dialog result,
		/// or JCDialogResult when the window was closed without one.
		/// </summary>
		public bool? ShowModal(string title, FrameworkElement content, Window owner, object dataContext, bool sizeToContent = true)
		{
			Prepare(title, content, owner, dataContext, sizeToContent);
			bool? result = ShowDialog();
			return result ?? JCDialogResult;
		}

		/// <summary>
		/// Shows the content in this window and returns at once.
		/// </summary>
		public void ShowModless(string title, FrameworkElement content, Window owner, object dataContext, bool sizeToContent = false)
		{
			Prepare(title, content, owner, dataContext, sizeToContent);
			Show();
		}

		private void Prepare(string title, FrameworkElement content, Window owner, object dataContext, bool sizeToContent)
		{
			JCDialogResult = null;
			if (title != null)
				Title = title;
			if (content != null)
				Content = content;
			if (dataContext != null)
				DataContext = dataContext;
			// A window cannot own itself; an owner that was never shown cannot own a window.
			if (owner != null && owner != this && owner.IsLoaded)
				Owner = owner;
			if (Owner == null && WindowStartupLocation == WindowStartupLocation.CenterOwner)
				WindowStartupLocation = WindowStartupLocation.CenterScreen;
			if (sizeToContent)
				SizeToContent = SizeToContent.WidthAndHeight;
		}
	}
}
