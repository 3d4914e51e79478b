using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// The fields of JCNUANSReportCollectionModel (its DataContext), one a line.
	/// </summary>
	public partial class JCNUANSReportCollectionControl : JCCoreControl
	{
		public JCNUANSReportCollectionControl()
		{
			InitializeComponent();
		}
	}
}
