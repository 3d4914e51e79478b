using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// Only the tax group of a client, asked for when it is missing before an invoice (DataContext: ClientEditView).
	/// </summary>
	public partial class TaxGroupTypeSelectControl : JCCoreControl
	{
		public TaxGroupTypeSelectControl()
		{
			InitializeComponent();
		}
	}
}
