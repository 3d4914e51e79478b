using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// The fields of RoleModel (its DataContext), one a line.
	/// </summary>
	public partial class JCRoleControl : JCCoreControl
	{
		public JCRoleControl()
		{
			InitializeComponent();
		}
	}
}
