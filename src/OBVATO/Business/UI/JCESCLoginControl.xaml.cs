using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// The fields of JCESCLoginModel (its DataContext): user name, password and the sign-in button.
	/// </summary>
	public partial class JCESCLoginControl : JCCoreControl
	{
		public JCESCLoginControl()
		{
			InitializeComponent();
		}
	}
}
