using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// The fields of MatterWizardView (its DataContext), one a line.
	/// </summary>
	public partial class MatterMetaDataEditControl : JCCoreControl
	{
		public MatterMetaDataEditControl()
		{
			InitializeComponent();
		}
	}
}
