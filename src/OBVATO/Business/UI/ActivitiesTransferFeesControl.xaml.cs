using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// The fields of ActivitiesTransferFeesView (its DataContext), one a line.
	/// </summary>
	public partial class ActivitiesTransferFeesControl : JCCoreControl
	{
		public ActivitiesTransferFeesControl()
		{
			InitializeComponent();
		}
	}
}
