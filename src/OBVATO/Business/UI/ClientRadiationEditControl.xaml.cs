using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// The fields of ClientRadiationEditView (its DataContext), one a line.
	/// </summary>
	public partial class ClientRadiationEditControl : JCCoreControl
	{
		public ClientRadiationEditControl()
		{
			InitializeComponent();
		}
	}
}
