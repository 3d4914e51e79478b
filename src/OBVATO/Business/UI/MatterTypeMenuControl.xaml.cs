using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// One button a matter type of MatterTypeMenuView (its DataContext); a click runs the type's SelectTypeCommand.
	/// </summary>
	public partial class MatterTypeMenuControl : JCCoreControl
	{
		public MatterTypeMenuControl()
		{
			InitializeComponent();
		}
	}
}
