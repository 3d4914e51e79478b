using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// The credit limit fields (DataContext: CreditLimitInfoEditView).
	/// </summary>
	public partial class CreditLimitInfoEditControl : JCCoreControl
	{
		public CreditLimitInfoEditControl()
		{
			InitializeComponent();
		}
	}
}
