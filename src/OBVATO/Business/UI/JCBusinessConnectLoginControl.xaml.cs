using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// The fields of JCBusinessConnectLoginModel (its DataContext), one a line.
	/// </summary>
	public partial class JCBusinessConnectLoginControl : JCCoreControl
	{
		public JCBusinessConnectLoginControl()
		{
			InitializeComponent();
		}
	}
}
