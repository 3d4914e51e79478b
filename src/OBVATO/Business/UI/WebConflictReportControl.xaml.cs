using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// The fields of WebConflictReportView (its DataContext), one a line.
	/// </summary>
	public partial class WebConflictReportControl : JCCoreControl
	{
		public WebConflictReportControl()
		{
			InitializeComponent();
		}
	}
}
