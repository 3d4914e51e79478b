using OBVATO.Core.UI;

namespace OBVATO.Business.UI.ValriRio
{
	/// <summary>
	/// The fields of JDocGenerateCommand (its DataContext), one a line.
	/// </summary>
	public partial class SelectDestEmailControl : JCCoreControl
	{
		public SelectDestEmailControl()
		{
			InitializeComponent();
		}
	}
}
