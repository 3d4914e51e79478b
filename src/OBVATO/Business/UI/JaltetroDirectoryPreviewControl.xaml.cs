using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// The name, path and file count of the folder selected in the folder tree, with save and cancel (DataContext: JaltetroDirectoryCollectionView).
	/// </summary>
	public partial class JaltetroDirectoryPreviewControl : JCCoreControl
	{
		public JaltetroDirectoryPreviewControl()
		{
			InitializeComponent();
		}
	}
}
