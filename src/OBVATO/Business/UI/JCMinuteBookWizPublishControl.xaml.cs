using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// The fields of JaltetroPublishWizardView (its DataContext), one a line.
	/// </summary>
	public partial class JCMinuteBookWizPublishControl : JCCoreControl
	{
		public JCMinuteBookWizPublishControl()
		{
			InitializeComponent();
		}
	}
}
