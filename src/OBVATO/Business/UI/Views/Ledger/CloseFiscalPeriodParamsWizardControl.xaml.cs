using OBVATO.Core.UI;

namespace OBVATO.Business.UI.Views.Ledger
{
	/// <summary>
	/// The first step of CloseFiscalPeriodWizardView (its DataContext): the fiscal year, the period
	/// already closed, and the new closing date or the whole year, one a line.
	/// </summary>
	public partial class CloseFiscalPeriodParamsWizardControl : JCCoreControl
	{
		public CloseFiscalPeriodParamsWizardControl()
		{
			InitializeComponent();
		}
	}
}
