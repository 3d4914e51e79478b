using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// The fields of ClientCreditNoteEditView (its DataContext), one a line.
	/// </summary>
	public partial class ClientCreditNoteEditControl : JCCoreControl
	{
		public ClientCreditNoteEditControl()
		{
			InitializeComponent();
		}
	}
}
