using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// The quick time entry of TimeEntryCollectionView (its DataContext) above the list of its entries.
	/// </summary>
	public partial class TimeEntryCollectionControl : JCCoreControl
	{
		public TimeEntryCollectionControl()
		{
			InitializeComponent();
		}
	}
}
