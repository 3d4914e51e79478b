using OBVATO.Core.UI;

namespace OBVATO.Core.UI
{
	/// <summary>
	/// The fields of JCActorConverterModel (its DataContext), one a line.
	/// </summary>
	public partial class JCActorConvertControl : JCCoreControl
	{
		public JCActorConvertControl()
		{
			InitializeComponent();
		}
	}
}
