using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// The fields of ProvisionEditView (its DataContext), one a line.
	/// </summary>
	public partial class ProvisionEditControl : JCCoreControl
	{
		public ProvisionEditControl()
		{
			InitializeComponent();
		}
	}
}
