using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// The fields of JCShareCategoryRightsMenuItem (its DataContext), one a line.
	/// </summary>
	public partial class JCShareCategoryRightsControl : JCCoreControl
	{
		public JCShareCategoryRightsControl()
		{
			InitializeComponent();
		}
	}
}
