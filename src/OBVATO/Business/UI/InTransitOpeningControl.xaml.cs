using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// The fields of InTransitOpeningView (its DataContext), one a line.
	/// </summary>
	public partial class InTransitOpeningControl : JCCoreControl
	{
		public InTransitOpeningControl()
		{
			InitializeComponent();
		}
	}
}
