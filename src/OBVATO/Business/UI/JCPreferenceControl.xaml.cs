using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// The fields of JCPreferenceMenuModel (its DataContext), one a line.
	/// </summary>
	public partial class JCPreferenceControl : JCCoreControl
	{
		public JCPreferenceControl()
		{
			InitializeComponent();
		}
	}
}
