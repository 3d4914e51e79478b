using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// The fields of WebConflictManagementView (its DataContext), one a line.
	/// </summary>
	public partial class WebConflictManagementControl : JCCoreControl
	{
		public WebConflictManagementControl()
		{
			InitializeComponent();
		}
	}
}
