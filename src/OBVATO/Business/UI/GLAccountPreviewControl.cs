using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// Read-only summary of a general ledger account (DataContext: GLAccountPreviewView, whose
	/// class stands in GLAccountPreviewControl.xaml.cs).
	/// </summary>
	public partial class GLAccountPreviewControl : JCCoreControl
	{
		public GLAccountPreviewControl()
		{
			InitializeComponent();
		}
	}
}
