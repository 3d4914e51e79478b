using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// The fields of JCESCOntarioIncoWizardModel (its DataContext), one a line.
	/// </summary>
	public partial class JCESCSendIncoControl : JCCoreControl
	{
		public JCESCSendIncoControl()
		{
			InitializeComponent();
		}
	}
}
