/*
 * Sets up a JCCoreControl from its markup and moves keyboard focus to the element named FirstFocus
 * after the control is loaded.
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
public partial class JCShareConversionControl : JCCoreControl
{
	// public
	public JCShareConversionControl()
	{
		InitializeComponent();

		// The handler is attached after the markup is built, so FirstFocus is already assigned
		// when Loaded fires.
		Loaded += new RoutedEventHandler(JCShareConversionControl_Loaded);
	}

	// events
	void JCShareConversionControl_Loaded(object sender, RoutedEventArgs e)
	{
		FirstFocus.Focus();
	}

}
}
