using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// The fields of ExcelTemplateView (its DataContext), one a line.
	/// </summary>
	public partial class ExcelTemplateControl : JCCoreControl
	{
		public ExcelTemplateControl()
		{
			InitializeComponent();
		}
	}
}
