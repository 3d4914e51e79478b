using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// The fields of JCShareCategoryDispositionsMenuItem (its DataContext), one a line.
	/// </summary>
	public partial class JCShareCategoryDispositionsControl : JCCoreControl
	{
		public JCShareCategoryDispositionsControl()
		{
			InitializeComponent();
		}
	}
}
