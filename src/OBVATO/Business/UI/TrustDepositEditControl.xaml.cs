using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// The fields of TrustDepositEditView (its DataContext), one a line.
	/// </summary>
	public partial class TrustDepositEditControl : JCCoreControl
	{
		public TrustDepositEditControl()
		{
			InitializeComponent();
		}
	}
}
