using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// The fields of JCSharesCategoryTemplateCollectionModel (its DataContext), one a line.
	/// </summary>
	public partial class JCShareCategoriesSummaryControl : JCCoreControl
	{
		public JCShareCategoriesSummaryControl()
		{
			InitializeComponent();
		}
	}
}
