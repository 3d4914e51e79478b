using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// The fields of EmployeeCardEditView (its DataContext), one a line.
	/// </summary>
	public partial class JCEmployeeSummaryControl : JCCoreControl
	{
		public JCEmployeeSummaryControl()
		{
			InitializeComponent();
		}
	}
}
