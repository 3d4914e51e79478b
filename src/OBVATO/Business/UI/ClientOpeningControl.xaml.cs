using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// The fields of ClientOpeningView (its DataContext), one a line.
	/// </summary>
	public partial class ClientOpeningControl : JCCoreControl
	{
		public ClientOpeningControl()
		{
			InitializeComponent();
		}
	}
}
