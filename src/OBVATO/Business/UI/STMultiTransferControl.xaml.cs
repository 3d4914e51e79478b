using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// The fields of STMultiTransferView (its DataContext), one a line.
	/// </summary>
	public partial class STMultiTransferControl : JCCoreControl
	{
		public STMultiTransferControl()
		{
			InitializeComponent();
		}
	}
}
