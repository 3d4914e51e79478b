using OBVATO.Core.UI;

namespace OBVATO.Business.UI.ValriRio
{
	/// <summary>
	/// The fields of WebDocFieldOptionModel (its DataContext), one a line.
	/// </summary>
	public partial class JDocFieldOptionPreviewControl : JCCoreControl
	{
		public JDocFieldOptionPreviewControl()
		{
			InitializeComponent();
		}
	}
}
