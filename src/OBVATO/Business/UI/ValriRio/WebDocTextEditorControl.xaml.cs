using OBVATO.Core.UI;

namespace OBVATO.Business.UI.Valririo
{
	/// <summary>
	/// The fields of WebDocTextEditorView (its DataContext), one a line.
	/// </summary>
	public partial class WebDocTextEditorControl : JCCoreControl
	{
		public WebDocTextEditorControl()
		{
			InitializeComponent();
		}
	}
}
