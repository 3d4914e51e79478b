using System.Windows.Controls;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// The scrolling frame a wizard step puts around an embedded editor (TaxRebateWizardView shows
	/// the transaction and purchase editors in it): both scroll bars appear only when the editor
	/// is larger than the step.
	/// </summary>
	public class JCScrollViewer : ScrollViewer
	{
		public JCScrollViewer()
		{
			VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
			HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
		}
	}
}
