using OBVATO.Core.UI;

namespace OBVATO.Business.UI.Views.Ledger
{
	/// <summary>
	/// The second step of CloseFiscalPeriodWizardView (its DataContext): the closing date and the
	/// validation rules with their outcome and the reasons they failed.
	/// </summary>
	public partial class CloseFiscalPeriodValidWizardControl : JCCoreControl
	{
		public CloseFiscalPeriodValidWizardControl()
		{
			InitializeComponent();
		}
	}
}
