using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// The file and record of the document selected in a document list (DataContext: the list's
	/// view); read only when IsReadOnly is set.
	/// </summary>
	public partial class JaltetroDocumentControl : JCCoreControl
	{
		public JaltetroDocumentControl()
		{
			InitializeComponent();
		}
	}
}
