using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// The fields of does (its DataContext), one a line.
	/// </summary>
	public partial class DistributionEditControl : JCCoreControl
	{
		public DistributionEditControl()
		{
			InitializeComponent();
		}
	}
}
