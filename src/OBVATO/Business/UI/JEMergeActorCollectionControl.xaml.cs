using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// The fields of JEMergeActorsModel (its DataContext), one a line.
	/// </summary>
	public partial class JEMergeActorCollectionControl : JCCoreControl
	{
		public JEMergeActorCollectionControl()
		{
			InitializeComponent();
		}
	}
}
