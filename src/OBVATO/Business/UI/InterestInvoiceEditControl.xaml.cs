using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// The fields of InterestInvoiceEditView (its DataContext), one a line.
	/// </summary>
	public partial class InterestInvoiceEditControl : JCCoreControl
	{
		public InterestInvoiceEditControl()
		{
			InitializeComponent();
		}
	}
}
