/*
 * Builds a JCCoreControl from its markup and, when it has loaded, sends keyboard focus to the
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
public partial class JCSharePurchaseControl : JCCoreControl
{
	public JCSharePurchaseControl()
	{
		InitializeComponent();

		Loaded += new RoutedEventHandler(JCSharePurchaseControl_Loaded);
	}

	// events
	void JCSharePurchaseControl_Loaded(object sender, RoutedEventArgs e)
	{
		// The focus call waits for Loaded, when the FirstFocus element is part of the displayed
		// tree and able to take focus.
		FirstFocus.Focus();
	}

	}
}
