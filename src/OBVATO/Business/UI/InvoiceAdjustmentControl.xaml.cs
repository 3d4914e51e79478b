using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// The fields of InvoiceAdjustementView (its DataContext), one a line.
	/// </summary>
	public partial class InvoiceAdjustmentControl : JCCoreControl
	{
		public InvoiceAdjustmentControl()
		{
			InitializeComponent();
		}
	}
}
