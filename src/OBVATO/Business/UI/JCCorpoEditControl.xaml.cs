using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// The fields of JCCorporationInfoModel (its DataContext), one a line.
	/// </summary>
	public partial class JCCorpoEditControl : JCCoreControl
	{
		public JCCorpoEditControl()
		{
			InitializeComponent();
		}
	}
}
