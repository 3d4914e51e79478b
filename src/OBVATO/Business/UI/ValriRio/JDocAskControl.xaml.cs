using OBVATO.Core.UI;

namespace OBVATO.Business.UI.ValriRio
{
	/// <summary>
	/// The fields of WebDocAskOptionView (its DataContext), one a line.
	/// </summary>
	public partial class JDocAskControl : JCCoreControl
	{
		public JDocAskControl()
		{
			InitializeComponent();
		}
	}
}
