using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// The fields of STMultiTransferInversedView (its DataContext), one a line.
	/// </summary>
	public partial class STMultiTransferInversedControl : JCCoreControl
	{
		public STMultiTransferInversedControl()
		{
			InitializeComponent();
		}
	}
}
