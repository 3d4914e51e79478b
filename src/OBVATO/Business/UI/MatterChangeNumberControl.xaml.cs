using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// The fields of MatterChangeNumberView (its DataContext), one a line.
	/// </summary>
	public partial class MatterChangeNumberControl : JCCoreControl
	{
		public MatterChangeNumberControl()
		{
			InitializeComponent();
		}
	}
}
