using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// The fields of JCBusinessConnectView (its DataContext), one a line.
	/// </summary>
	public partial class JCBusinessConnectMenuControl : JCCoreControl
	{
		public JCBusinessConnectMenuControl()
		{
			InitializeComponent();
		}
	}
}
