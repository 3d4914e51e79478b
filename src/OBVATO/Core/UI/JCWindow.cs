using System.Windows;

namespace OBVATO.Core.UI
{
	/// <summary>
	/// A modal window made around one control.
	/// </summary>
	public class JCWindow : JCCoreWindow
	{
		/// <summary>
		/// The control the window shows.
		/// </summary>
		public FrameworkElement Control
		{
			get { return Content as FrameworkElement; }
			set { Content = value; }
		}

		/// <summary>
		/// Shows the control in a new modal window owned by the given window, at the given size
		/// or sized to the control when no size is given.
		/// </summary>
		public static bool? Show(string title, FrameworkElement control, Window owner, object dataContext, int? width, int? height)
		{
			var window = new JCWindow();
			if (width.HasValue)
				window.Width = width.Value;
			if (height.HasValue)
				window.Height = height.Value;
			return window.ShowModal(title, control, owner, dataContext, !width.HasValue && !height.HasValue);
		}
	}
}
