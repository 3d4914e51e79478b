using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// The fields of ActivityMultiEditAssigneeView (its DataContext), one a line.
	/// </summary>
	public partial class MultiEditAssigneeControl : JCCoreControl
	{
		public MultiEditAssigneeControl()
		{
			InitializeComponent();
		}
	}
}
