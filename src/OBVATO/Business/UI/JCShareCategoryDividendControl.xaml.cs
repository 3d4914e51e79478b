using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// The fields of JCShareCategoryDividendsMenuItem (its DataContext), one a line.
	/// </summary>
	public partial class JCShareCategoryDividendControl : JCCoreControl
	{
		public JCShareCategoryDividendControl()
		{
			InitializeComponent();
		}
	}
}
