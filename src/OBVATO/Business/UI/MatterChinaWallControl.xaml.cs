using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// The fields of MatterChinaWallView (its DataContext), one a line.
	/// </summary>
	public partial class MatterChinaWallControl : JCCoreControl
	{
		public MatterChinaWallControl()
		{
			InitializeComponent();
		}
	}
}
