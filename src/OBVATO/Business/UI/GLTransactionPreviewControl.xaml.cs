using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// The read-only fields of GLTransactionEditView (its DataContext), one a line, with its postings.
	/// </summary>
	public partial class GLTransactionPreviewControl : JCCoreControl
	{
		public GLTransactionPreviewControl()
		{
			InitializeComponent();
		}
	}
}
