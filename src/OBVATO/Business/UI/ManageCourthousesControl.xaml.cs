using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// The courthouse list of ManageCourthousesView (its DataContext) with its OK and Cancel buttons.
	/// </summary>
	public partial class ManageCourthousesControl : JCCoreControl
	{
		public ManageCourthousesControl()
		{
			InitializeComponent();
		}
	}
}
