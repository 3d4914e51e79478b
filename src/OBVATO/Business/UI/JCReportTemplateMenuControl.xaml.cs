using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// The fields of JCReportsMenuModel (its DataContext), one a line.
	/// </summary>
	public partial class JCReportTemplateMenuControl : JCCoreControl
	{
		public JCReportTemplateMenuControl()
		{
			InitializeComponent();
		}
	}
}
