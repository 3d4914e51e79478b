using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// The fields of JCEditMatterModel (its DataContext), one a line.
	/// </summary>
	public partial class JCMatterPreviewControl : JCCoreControl
	{
		public JCMatterPreviewControl()
		{
			InitializeComponent();
		}
	}
}
