using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// The read-only fields of an activity definition, from ActivityDefinitionEditView (its DataContext), one a line.
	/// </summary>
	public partial class ActivityDefinitionPreviewControl : JCCoreControl
	{
		public ActivityDefinitionPreviewControl()
		{
			InitializeComponent();
		}
	}
}
