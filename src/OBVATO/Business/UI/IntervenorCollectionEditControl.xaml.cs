using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// Only the parties of a matter, with save and cancel (DataContext: MatterEditView).
	/// </summary>
	public partial class IntervenorCollectionEditControl : JCCoreControl
	{
		public IntervenorCollectionEditControl()
		{
			InitializeComponent();
		}
	}
}
