using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// The fields of JCEditActorModel (its DataContext), one a line.
	/// </summary>
	public partial class JCPhysicalActorSummaryControl : JCCoreControl
	{
		public JCPhysicalActorSummaryControl()
		{
			InitializeComponent();
		}
	}
}
