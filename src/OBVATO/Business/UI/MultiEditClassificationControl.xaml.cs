using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// The fields of JaltetroDocMultiEditClassificationView (its DataContext), one a line.
	/// </summary>
	public partial class MultiEditClassificationControl : JCCoreControl
	{
		public MultiEditClassificationControl()
		{
			InitializeComponent();
		}
	}
}
