using OBVATO.Core.UI;

namespace OBVATO.Business.UI.Control
{
	/// <summary>
	/// The preview of a generated document (DataContext: JDocWordPreviewModel).
	/// </summary>
	public partial class WordPreviewControl : JCCoreControl
	{
		public WordPreviewControl()
		{
			InitializeComponent();
		}
	}
}
