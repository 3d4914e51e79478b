using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// The fields of SupplierPurchaseTemplateEditView (its DataContext), one a line.
	/// </summary>
	public partial class SupplierPurchaseTemplateControl : JCCoreControl
	{
		public SupplierPurchaseTemplateControl()
		{
			InitializeComponent();
		}
	}
}
