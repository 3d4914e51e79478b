using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// The fields of JCShareCategoryModel (its DataContext), one a line.
	/// </summary>
	public partial class JCShareCategoryControl : JCCoreControl
	{
		public JCShareCategoryControl()
		{
			InitializeComponent();
		}
	}
}
