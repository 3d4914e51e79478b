/*
 * Constructs a JCCoreControl from its markup and, when its Loaded event is raised, moves keyboard
 * focus to the element named FirstFocus.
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
public partial class JCTxNoteControl : JCCoreControl
{
	// public
	public JCTxNoteControl()
	{
		InitializeComponent();

		// The subscription follows InitializeComponent, so FirstFocus exists by the time the
		// handler runs.
		Loaded += new RoutedEventHandler(JCTxNoteControl_Loaded);
	}

	// events
	void JCTxNoteControl_Loaded(object sender, RoutedEventArgs e)
	{
		FirstFocus.Focus();
	}

}
}
