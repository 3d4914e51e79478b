using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// The tile of the Google Calendar administration: the service account to share the calendar
	/// with, the calendar id (read only without the administration right), Save and Cancel
	/// (DataContext: JCGoogleCalendarAdminMenuModel).
	/// </summary>
	public partial class JCGoogleCalendarTileControl : JCTileControl
	{
		public JCGoogleCalendarTileControl()
		{
			InitializeComponent();
		}
	}
}
