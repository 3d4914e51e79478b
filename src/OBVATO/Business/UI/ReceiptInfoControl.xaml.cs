using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// The fields of ReceiptEditView (its DataContext), one a line.
	/// </summary>
	public partial class ReceiptInfoControl : JCCoreControl
	{
		public ReceiptInfoControl()
		{
			InitializeComponent();
		}
	}
}
