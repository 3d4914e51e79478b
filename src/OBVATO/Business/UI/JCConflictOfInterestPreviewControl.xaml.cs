using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// The fields of ConflictOfInterestPreviewView (its DataContext), one a line.
	/// </summary>
	public partial class JCConflictOfInterestPreviewControl : JCCoreControl
	{
		public JCConflictOfInterestPreviewControl()
		{
			InitializeComponent();
		}
	}
}
