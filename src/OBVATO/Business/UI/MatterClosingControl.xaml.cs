using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// The fields of MatterClosingView (its DataContext), one a line.
	/// </summary>
	public partial class MatterClosingControl : JCCoreControl
	{
		public MatterClosingControl()
		{
			InitializeComponent();
		}
	}
}
