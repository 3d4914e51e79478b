using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// The fields of JCImportCollectionModel (its DataContext), one a line.
	/// </summary>
	public partial class JCImportPreviewControl : JCCoreControl
	{
		public JCImportPreviewControl()
		{
			InitializeComponent();
		}
	}
}
