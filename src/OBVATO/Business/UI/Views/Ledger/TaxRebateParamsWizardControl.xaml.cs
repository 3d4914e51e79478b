using OBVATO.Core.UI;

namespace OBVATO.Business.UI.Views.Ledger
{
	/// <summary>
	/// The fields of TaxRebateWizardView (its DataContext), one a line.
	/// </summary>
	public partial class TaxRebateParamsWizardControl : JCCoreControl
	{
		public TaxRebateParamsWizardControl()
		{
			InitializeComponent();
		}
	}
}
