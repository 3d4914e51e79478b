using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// The fields of JCBusinessConnectCallModel (its DataContext), one a line.
	/// </summary>
	public partial class JCBusinessConnectCallControl : JCCoreControl
	{
		public JCBusinessConnectCallControl()
		{
			InitializeComponent();
		}
	}
}
