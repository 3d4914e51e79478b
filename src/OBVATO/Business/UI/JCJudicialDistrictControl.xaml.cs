using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// The fields of JudicialDistrictView (its DataContext), one a line.
	/// </summary>
	public partial class JCJudicialDistrictControl : JCCoreControl
	{
		public JCJudicialDistrictControl()
		{
			InitializeComponent();
		}
	}
}
