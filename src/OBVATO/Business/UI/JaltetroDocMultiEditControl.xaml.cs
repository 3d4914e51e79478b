using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// The fields of JaltetroDocMultiEditView (its DataContext), one a line.
	/// </summary>
	public partial class JaltetroDocMultiEditControl : JCCoreControl
	{
		public JaltetroDocMultiEditControl()
		{
			InitializeComponent();
		}
	}
}
