using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// The fields of BusinessConnectActiveCallView (its DataContext), one a line.
	/// </summary>
	public partial class JCBusinessConnectMainControl : JCCoreControl
	{
		public JCBusinessConnectMainControl()
		{
			InitializeComponent();
		}
	}
}
