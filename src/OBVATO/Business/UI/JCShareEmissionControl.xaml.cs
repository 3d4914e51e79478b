/*
 * Creates a JCCoreControl from its markup and, once it has loaded, places keyboard focus on the
 * element named FirstFocus.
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
public partial class JCShareEmissionControl : JCCoreControl
{
	// public 
	public JCShareEmissionControl()
	{
		InitializeComponent();

		Loaded += new RoutedEventHandler(JCShareEmissionControl_Loaded);
	}

	// events
	void JCShareEmissionControl_Loaded(object sender, RoutedEventArgs e)
	{
		// Focus is requested only after loading because an element that is not yet in the visual
		// tree may not accept it.
		FirstFocus.Focus();
	}

}
}
