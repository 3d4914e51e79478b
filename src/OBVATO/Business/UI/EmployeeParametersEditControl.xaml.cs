using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// The user's settings (DataContext: EmployeeParametersEditView).
	/// </summary>
	public partial class EmployeeParametersEditControl : JCCoreControl
	{
		public EmployeeParametersEditControl()
		{
			InitializeComponent();
		}
	}
}
