using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// The classifications of ClassificationItemLinkCollectionView (its DataContext): one line a
	/// link, a button for each obligatory or always-visible definition still empty, and the
	/// definitions that may be added.
	/// </summary>
	public partial class ClassificationItemLinkCollectionControl : JCCoreControl
	{
		public ClassificationItemLinkCollectionControl()
		{
			InitializeComponent();
		}
	}
}
