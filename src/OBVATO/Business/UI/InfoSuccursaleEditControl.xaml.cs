using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// The fields of InfoSuccursaleEditView (its DataContext), one a line.
	/// </summary>
	public partial class InfoSuccursaleEditControl : JCCoreControl
	{
		public InfoSuccursaleEditControl()
		{
			InitializeComponent();
		}
	}
}
