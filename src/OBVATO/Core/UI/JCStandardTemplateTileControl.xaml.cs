using System.Windows;
using System.Windows.Controls;

namespace OBVATO.Core.UI
{
	/// <summary>
	/// Interaction logic for JCStandardTemplateTileControl.xaml
	/// </summary>
	public partial class JCStandardTemplateTileControl : JCCoreControl
	{
		public JCStandardTemplateTileControl()
		{
			// The markup declares no children, so the tile starts empty.
			InitializeComponent();
		}
	}
}
