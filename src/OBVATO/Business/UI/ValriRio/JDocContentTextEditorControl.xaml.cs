using OBVATO.Core.UI;

namespace OBVATO.Business.UI.Valririo
{
	/// <summary>
	/// The fields of JDocContentTextEditorModel (its DataContext), one a line.
	/// </summary>
	public partial class JDocContentTextEditorControl : JCCoreControl
	{
		public JDocContentTextEditorControl()
		{
			InitializeComponent();
		}
	}
}
