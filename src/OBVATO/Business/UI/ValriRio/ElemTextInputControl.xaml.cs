using OBVATO.Core.UI;

namespace OBVATO.Business.UI.ValriRio
{
	/// <summary>
	/// The text typed for a document field or question (TextValue), with save, cancel and, where the
	/// model has one, reset to the merged value.
	/// </summary>
	public partial class ElemTextInputControl : JCCoreControl
	{
		public ElemTextInputControl()
		{
			InitializeComponent();
		}
	}
}
