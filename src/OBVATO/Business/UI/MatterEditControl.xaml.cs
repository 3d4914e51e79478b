using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// The fields of MatterEditView (its DataContext), one a line.
	/// </summary>
	public partial class MatterEditControl : JCCoreControl
	{
		public MatterEditControl()
		{
			InitializeComponent();
		}
	}
}
