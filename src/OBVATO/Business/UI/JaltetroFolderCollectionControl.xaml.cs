using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// The fields of JaltetroFolderCollectionView (its DataContext), one a line.
	/// </summary>
	public partial class JaltetroFolderCollectionControl : JCCoreControl
	{
		public JaltetroFolderCollectionControl()
		{
			InitializeComponent();
		}
	}
}
