using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// The fields of ActivityPreviewView (its DataContext), one a line.
	/// </summary>
	public partial class ActivityPreviewControl : JCCoreControl
	{
		public ActivityPreviewControl()
		{
			InitializeComponent();
		}
	}
}
