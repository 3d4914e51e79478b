using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// The fields of CheckPrintTemplateEditView (its DataContext), one a line.
	/// </summary>
	public partial class CheckPrintTemplateEditControl : JCCoreControl
	{
		public CheckPrintTemplateEditControl()
		{
			InitializeComponent();
		}
	}
}
