using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// The fields of JCShareCategoryCertificateMenuItem (its DataContext), one a line.
	/// </summary>
	public partial class JCShareCategoryCertificateControl : JCCoreControl
	{
		public JCShareCategoryCertificateControl()
		{
			InitializeComponent();
		}
	}
}
