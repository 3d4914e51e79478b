using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// The fields of SupplierPaymentEditView (its DataContext), one a line.
	/// </summary>
	public partial class SupplierPaymentEditControl : JCCoreControl
	{
		public SupplierPaymentEditControl()
		{
			InitializeComponent();
		}
	}
}
