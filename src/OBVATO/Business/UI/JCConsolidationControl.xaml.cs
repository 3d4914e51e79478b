/*
 * Builds a JCCoreControl from its markup and, once the control has loaded, gives keyboard focus to
 * the markup element named FirstFocus.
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
public partial class JCConsolidationControl : JCCoreControl
{
	// public
	public JCConsolidationControl()
	{
		InitializeComponent();

		Loaded += new RoutedEventHandler(JCConsolidationControl_Loaded);
	}

	// events
	void JCConsolidationControl_Loaded(object sender, RoutedEventArgs e)
	{
		// Focus is set here rather than in the constructor because focus requested before the
		// control joins the visual tree may not take effect.
		FirstFocus.Focus();
	}

}
}
