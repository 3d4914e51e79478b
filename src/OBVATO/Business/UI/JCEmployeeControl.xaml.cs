using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// The fields of EmployeeCardEditView (its DataContext), one a line.
	/// </summary>
	public partial class JCEmployeeControl : JCCoreControl
	{
		public JCEmployeeControl()
		{
			InitializeComponent();
		}
	}
}
