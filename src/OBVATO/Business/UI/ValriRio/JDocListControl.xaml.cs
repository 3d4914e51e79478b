using OBVATO.Core.UI;

namespace OBVATO.Business.UI.ValriRio
{
	/// <summary>
	/// The fields of JDocListOptionModel (its DataContext), one a line.
	/// </summary>
	public partial class JDocListControl : JCCoreControl
	{
		public JDocListControl()
		{
			InitializeComponent();
		}
	}
}
