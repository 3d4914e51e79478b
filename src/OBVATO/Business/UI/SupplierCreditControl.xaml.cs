using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// The fields of SupplierCreditView (its DataContext), one a line.
	/// </summary>
	public partial class SupplierCreditControl : JCCoreControl
	{
		public SupplierCreditControl()
		{
			InitializeComponent();
		}
	}
}
