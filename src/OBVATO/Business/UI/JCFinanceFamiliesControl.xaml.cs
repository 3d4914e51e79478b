using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// The fields of JCFamiliesTransactionsModel (its DataContext), one a line.
	/// </summary>
	public partial class JCFinanceFamiliesControl : JCCoreControl
	{
		public JCFinanceFamiliesControl()
		{
			InitializeComponent();
		}
	}
}
