using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// The fields of SupplierEditView (its DataContext), one a line.
	/// </summary>
	public partial class SupplierEditControl : JCCoreControl
	{
		public SupplierEditControl()
		{
			InitializeComponent();
		}
	}
}
