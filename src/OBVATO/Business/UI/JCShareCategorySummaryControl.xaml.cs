using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// The fields of JCShareCategoryModel (its DataContext), one a line.
	/// </summary>
	public partial class JCShareCategorySummaryControl : JCCoreControl
	{
		public JCShareCategorySummaryControl()
		{
			InitializeComponent();
		}
	}
}
