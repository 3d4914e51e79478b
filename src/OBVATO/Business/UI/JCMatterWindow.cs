using System.Windows;
using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// The window of a matter (MatterView) or of the matters' management (ManageMatterView): a
	/// resizable container shown non-modal, with its own entry in the taskbar so several matters
	/// can stay open beside the main window.
	/// </summary>
	public class JCMatterWindow : JCCoreWindow
	{
		public JCMatterWindow()
		{
			ResizeMode = ResizeMode.CanResizeWithGrip;
			ShowInTaskbar = true;
		}
	}
}
