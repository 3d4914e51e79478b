using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// The header step of ClientProvisionalInvoiceWizardView (its DataContext): the matter and client
	/// information, the payers and the choice of the invoice template.
	/// </summary>
	public partial class InvoiceHeaderStepControl : JCCoreControl
	{
		public InvoiceHeaderStepControl()
		{
			InitializeComponent();
		}
	}
}
