using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// The fields of GLTransactionEditView (its DataContext), one a line.
	/// </summary>
	public partial class GLTransactionControl : JCCoreControl
	{
		public GLTransactionControl()
		{
			InitializeComponent();
		}
	}
}
