using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// The fields of PermissionCollectionModel (its DataContext), one a line.
	/// </summary>
	public partial class PermissionCollectionControl : JCCoreControl
	{
		public PermissionCollectionControl()
		{
			InitializeComponent();
		}
	}
}
