/*
 * Builds a JCCoreControl from its markup and, once the control is loaded, focuses the element
 * named FirstFocus.
 */
using System.Windows; 
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Controls.DataVisualization.Charting; 
using System.Windows.Controls.DataVisualization; 

using OBVATO.Core.UI; 
using OBVATO.Core.Conflict;
using OBVATO.Business.Model;
using OBVATO.Core;
using OBVATO.Core.Incorporation.Conflict;
using OBVATO.Core.Incorporation;

namespace OBVATO.Business.UI
{
public partial class JCShareTransfertControl : JCCoreControl
{
	// public
	public JCShareTransfertControl()
	{
		InitializeComponent();

		Loaded += new RoutedEventHandler(JCShareTransfertControl_Loaded);
	}

	// events
	void JCShareTransfertControl_Loaded(object sender, RoutedEventArgs e)
	{
		// Focus is set on Loaded because, before that point, the control is not yet in the visual
		// tree and the focus request may be lost.
		FirstFocus.Focus();
	}

}
}
