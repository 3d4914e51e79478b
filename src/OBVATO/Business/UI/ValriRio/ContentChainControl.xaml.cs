using OBVATO.Core.UI;

namespace OBVATO.Business.UI.ValriRio
{
	/// <summary>
	/// The fields of JDocContentChainModel (its DataContext), one a line.
	/// </summary>
	public partial class ContentChainControl : JCCoreControl
	{
		public ContentChainControl()
		{
			InitializeComponent();
		}
	}
}
