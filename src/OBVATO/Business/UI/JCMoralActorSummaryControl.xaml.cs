using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// The fields of JCEditActorModel (its DataContext), one a line.
	/// </summary>
	public partial class JCMoralActorSummaryControl : JCCoreControl
	{
		public JCMoralActorSummaryControl()
		{
			InitializeComponent();
		}
	}
}
