using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// The fields of GLAccountEditView (its DataContext), one a line.
	/// </summary>
	public partial class GLAccountEditControl : JCCoreControl
	{
		public GLAccountEditControl()
		{
			InitializeComponent();
		}
	}
}
