using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// The fields of UserSessionPreviewView (its DataContext), one a line.
	/// </summary>
	public partial class UserSessionPreviewControl : JCCoreControl
	{
		public UserSessionPreviewControl()
		{
			InitializeComponent();
		}
	}
}
