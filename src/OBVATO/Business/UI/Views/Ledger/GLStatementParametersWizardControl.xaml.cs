using OBVATO.Core.UI;

namespace OBVATO.Business.UI.Views.Ledger
{
	/// <summary>
	/// The fields of AccountStatementWizardView (its DataContext), one a line.
	/// </summary>
	public partial class GLStatementParametersWizardControl : JCCoreControl
	{
		public GLStatementParametersWizardControl()
		{
			InitializeComponent();
		}
	}
}
