using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// The fields of SupplierPurchaseView (its DataContext), one a line.
	/// </summary>
	public partial class SupplierPurchaseControl : JCCoreControl
	{
		public SupplierPurchaseControl()
		{
			InitializeComponent();
		}
	}
}
