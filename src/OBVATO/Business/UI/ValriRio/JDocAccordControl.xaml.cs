using OBVATO.Core.UI;

namespace OBVATO.Business.UI.ValriRio
{
	/// <summary>
	/// The fields of WebDocAccordOptionView (its DataContext), one a line.
	/// </summary>
	public partial class JDocAccordControl : JCCoreControl
	{
		public JDocAccordControl()
		{
			InitializeComponent();
		}
	}
}
