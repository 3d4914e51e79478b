using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// The folder tree of the document storages and the selected folder's preview (DataContext: JaltetroDirectoryCollectionView).
	/// </summary>
	public partial class JaltetroDirectoryCollectionControl : JCCoreControl
	{
		public JaltetroDirectoryCollectionControl()
		{
			InitializeComponent();
		}
	}
}
