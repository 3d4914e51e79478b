using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// The fields of GLTransactionTemplateEditView (its DataContext), one a line.
	/// </summary>
	public partial class GLTransactionTemplateControl : JCCoreControl
	{
		public GLTransactionTemplateControl()
		{
			InitializeComponent();
		}
	}
}
