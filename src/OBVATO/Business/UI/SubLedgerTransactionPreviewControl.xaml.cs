using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// The fields of SubLedgerTransactionPreviewView (its DataContext), one a line.
	/// </summary>
	public partial class SubLedgerTransactionPreviewControl : JCCoreControl
	{
		public SubLedgerTransactionPreviewControl()
		{
			InitializeComponent();
		}
	}
}
