using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// The matter's invoicing parameters (DataContext: MatterParametersEditView).
	/// </summary>
	public partial class MatterParametersEditControl : JCCoreControl
	{
		public MatterParametersEditControl()
		{
			InitializeComponent();
		}
	}
}
