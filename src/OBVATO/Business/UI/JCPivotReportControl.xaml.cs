using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// The fields of ShareCertificateCollectionModel (its DataContext), one a line.
	/// </summary>
	public partial class JCPivotReportControl : JCCoreControl
	{
		public JCPivotReportControl()
		{
			InitializeComponent();
		}
	}
}
