using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// The fields of GLConciliationView (its DataContext), one a line.
	/// </summary>
	public partial class GLConciliationControl : JCCoreControl
	{
		public GLConciliationControl()
		{
			InitializeComponent();
		}
	}
}
