using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// The fields of ActivityMultiEditView (its DataContext), one a line.
	/// </summary>
	public partial class ActivityMultiEditControl : JCCoreControl
	{
		public ActivityMultiEditControl()
		{
			InitializeComponent();
		}
	}
}
