using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// The form of a bank deposit (DataContext: GLDepositView).
	/// </summary>
	public partial class GLDepositEditControl : JCCoreControl
	{
		public GLDepositEditControl()
		{
			InitializeComponent();
		}
	}
}
