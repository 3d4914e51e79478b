using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// The fields of CheckEditView (its DataContext), one a line.
	/// </summary>
	public partial class CheckInfoControl : JCCoreControl
	{
		public CheckInfoControl()
		{
			InitializeComponent();
		}
	}
}
