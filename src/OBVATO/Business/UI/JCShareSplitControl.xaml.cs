/*
 * Initializes a JCCoreControl from its markup and, after loading, gives keyboard focus to the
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
public partial class JCShareSplitControl : JCCoreControl
{
	// public  
	public JCShareSplitControl()
	{
		// This comes before the Loaded subscription because it creates the FirstFocus element the
		// handler depends on.
		InitializeComponent();

		Loaded += new RoutedEventHandler(JCShareSplitControl_Loaded);
	}

	// events
	void JCShareSplitControl_Loaded(object sender, RoutedEventArgs e)
	{
		FirstFocus.Focus();
	}

}
}
