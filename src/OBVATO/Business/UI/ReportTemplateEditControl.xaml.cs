using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// Edits a report template: its name and its classifications (DataContext: ReportTemplateView).
	/// </summary>
	public partial class ReportTemplateEditControl : JCCoreControl
	{
		public ReportTemplateEditControl()
		{
			InitializeComponent();
		}
	}
}
