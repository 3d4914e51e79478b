using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// The fields of JCCorporateBookRegisterModel (its DataContext): the registers, the dates and
	/// the command that produces the register chosen.
	/// </summary>
	public partial class JCCorporateBookRegisterControl : JCCoreControl
	{
		public JCCorporateBookRegisterControl()
		{
			InitializeComponent();
		}
	}
}
