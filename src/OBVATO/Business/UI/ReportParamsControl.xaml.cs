using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// The fields of ReportParamsView (its DataContext), one a line.
	/// </summary>
	public partial class ReportParamsControl : JCCoreControl
	{
		public ReportParamsControl()
		{
			InitializeComponent();
		}
	}
}
