using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// The fields of ActivitiesStatusInputView (its DataContext), one a line.
	/// </summary>
	public partial class ActivityStatusInputControl : JCCoreControl
	{
		public ActivityStatusInputControl()
		{
			InitializeComponent();
		}
	}
}
