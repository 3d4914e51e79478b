using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// The fields of JCImportCollectionModel (its DataContext), one a line.
	/// </summary>
	public partial class JCImportCollectionControl : JCCoreControl
	{
		public JCImportCollectionControl()
		{
			InitializeComponent();
		}
	}
}
