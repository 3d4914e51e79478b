using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// The fields of GLOpeningView (its DataContext), one a line.
	/// </summary>
	public partial class GLOpeningControl : JCCoreControl
	{
		public GLOpeningControl()
		{
			InitializeComponent();
		}
	}
}
