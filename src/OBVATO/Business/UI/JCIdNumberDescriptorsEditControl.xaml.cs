using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// The fields of JCIdNumberDescriptorCollectionView (its DataContext), one a line.
	/// </summary>
	public partial class JCIdNumberDescriptorsEditControl : JCCoreControl
	{
		public JCIdNumberDescriptorsEditControl()
		{
			InitializeComponent();
		}
	}
}
