using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// The fields of SupplierRefundEditView (its DataContext), one a line.
	/// </summary>
	public partial class SupplierRefundEditControl : JCCoreControl
	{
		public SupplierRefundEditControl()
		{
			InitializeComponent();
		}
	}
}
