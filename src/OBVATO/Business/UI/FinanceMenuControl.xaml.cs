using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// The fields of JCFinanceMenuModel (its DataContext), one a line.
	/// </summary>
	public partial class FinanceMenuControl : JCCoreControl
	{
		public FinanceMenuControl()
		{
			InitializeComponent();
		}
	}
}
