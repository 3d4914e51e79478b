using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// The fields of PlanningPreviewView (its DataContext), one a line.
	/// </summary>
	public partial class PlanningPreviewControl : JCCoreControl
	{
		public PlanningPreviewControl()
		{
			InitializeComponent();
		}
	}
}
