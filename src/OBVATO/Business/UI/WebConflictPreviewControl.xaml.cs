using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// The fields of WebConflictPreviewView (its DataContext), one a line.
	/// </summary>
	public partial class WebConflictPreviewControl : JCCoreControl
	{
		public WebConflictPreviewControl()
		{
			InitializeComponent();
		}
	}
}
