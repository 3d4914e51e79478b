using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// The fields of JCCRACQuebecIncoWizardModel (its DataContext), one a line.
	/// </summary>
	public partial class JCCRACPreviewControl : JCCoreControl
	{
		public JCCRACPreviewControl()
		{
			InitializeComponent();
		}
	}
}
