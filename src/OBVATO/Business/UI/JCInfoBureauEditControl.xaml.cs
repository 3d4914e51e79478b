using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// The fields of JCInfoBureauEditView (its DataContext), one a line.
	/// </summary>
	public partial class JCInfoBureauEditControl : JCCoreControl
	{
		public JCInfoBureauEditControl()
		{
			InitializeComponent();
		}
	}
}
