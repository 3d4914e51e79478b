/*
 * Constructs a JCCoreControl from its markup and, when its Loaded event fires, gives keyboard
 * focus to the element named FirstFocus.
 */
using System; 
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
public partial class JCShareCategoryInfoControl : JCCoreControl
{
	// public 
	public JCShareCategoryInfoControl()
	{
		// This must run first, because it builds the markup and assigns the FirstFocus field that
		// the Loaded handler later uses.
		InitializeComponent();
		
		this.Loaded +=new RoutedEventHandler ( JCShareCategoryInfoControl_Loaded );
	}
	
	// events
	private void JCShareCategoryInfoControl_Loaded (Object sender, RoutedEventArgs e )
	{
		FirstFocus.Focus();;
	}
}
}
