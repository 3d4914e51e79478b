using OBVATO.Core.UI;

namespace OBVATO.Business.UI.Control
{
	/// <summary>
	/// The plural forms of a word (DataContext: JDocPluralFormModel).
	/// </summary>
	public partial class PluralFormControl : JCCoreControl
	{
		public PluralFormControl()
		{
			InitializeComponent();
		}
	}
}
