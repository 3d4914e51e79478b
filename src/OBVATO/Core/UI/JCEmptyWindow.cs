using System.Windows;

namespace OBVATO.Core.UI
{
	/// <summary>
	/// A resizable window with no content of its own: the container in which a view model's
	/// control is shown (see JCContainerManager.ShowModal and ShowNonModal).
	/// </summary>
	public class JCEmptyWindow : JCCoreWindow
	{
		public JCEmptyWindow()
		{
			ResizeMode = ResizeMode.CanResizeWithGrip;
			ShowInTaskbar = false;
		}
	}
}
