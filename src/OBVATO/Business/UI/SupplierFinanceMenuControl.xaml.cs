using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// The fields of JCMatterFinanceMenuModel (its DataContext), one a line.
	/// </summary>
	public partial class SupplierFinanceMenuControl : JCCoreControl
	{
		public SupplierFinanceMenuControl()
		{
			InitializeComponent();
		}
	}
}
