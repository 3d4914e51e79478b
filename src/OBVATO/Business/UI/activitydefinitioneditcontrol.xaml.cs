/*
 * Builds a JCCoreControl from its markup and, once loaded, gives keyboard focus to FirstFocus; the
 * handler name differs from the class name.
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
public partial class ActivityDefinitionEditControl : JCCoreControl
{
	// public 
	public ActivityDefinitionEditControl()
	{
		InitializeComponent();

		this.Loaded += new RoutedEventHandler ( JCActivityControl_Loaded );
	}

	// events
	void JCActivityControl_Loaded(object sender, RoutedEventArgs e)
	{
		// Focus is deferred until Loaded because an element that has not yet joined the visual
		// tree may not accept keyboard focus.
		FirstFocus.Focus();
	}

}
}
