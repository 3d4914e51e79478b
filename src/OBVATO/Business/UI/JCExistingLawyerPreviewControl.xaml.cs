using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// The fields of JCExistingLawyersCollectionModel (its DataContext), one a line.
	/// </summary>
	public partial class JCExistingLawyerPreviewControl : JCCoreControl
	{
		public JCExistingLawyerPreviewControl()
		{
			InitializeComponent();
		}
	}
}
