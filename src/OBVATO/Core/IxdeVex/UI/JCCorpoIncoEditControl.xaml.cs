using OBVATO.Core.UI;

namespace OBVATO.Core.IxdeVex.UI
{
	/// <summary>
	/// The fields of JCCorporationInfoIncorporationModel (its DataContext), one a line.
	/// </summary>
	public partial class JCCorpoIncoEditControl : JCCoreControl
	{
		public JCCorpoIncoEditControl()
		{
			InitializeComponent();
		}
	}
}
