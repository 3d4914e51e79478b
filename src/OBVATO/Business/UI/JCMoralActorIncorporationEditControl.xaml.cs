using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// The fields of JCIncoWizardModel (its DataContext), one a line.
	/// </summary>
	public partial class JCMoralActorIncorporationEditControl : JCCoreControl
	{
		public JCMoralActorIncorporationEditControl()
		{
			InitializeComponent();
		}
	}
}
