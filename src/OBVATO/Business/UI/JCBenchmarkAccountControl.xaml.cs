using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// The fields of BenchmarkAccountView (its DataContext), one a line.
	/// </summary>
	public partial class JCBenchmarkAccountControl : JCCoreControl
	{
		public JCBenchmarkAccountControl()
		{
			InitializeComponent();
		}
	}
}
