/*
 * Code-behind for a planning edit control that, on load, focuses FirstFocus and limits the height
 * of the items control's scroll viewer.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
    /// <summary>
    /// Interaction logic for PlanningEditControl.xaml
    /// </summary>
    public partial class PlanningEditControl : JCCoreControl
    {
        public PlanningEditControl()
        {
            InitializeComponent();

	        Loaded += JEReminderTemplate_Loaded;
        }

	    private void JEReminderTemplate_Loaded(object sender, RoutedEventArgs e)
	    {
		    FirstFocus.FocusTextbox();

			// FindName looks the scroll viewer up inside the items control's applied template; if
			// nothing matches, the pattern fails and no height limit is set.
			if(PART_JCBusinessObjectItemsControl.Template.FindName("PART_Scrollviewer", PART_JCBusinessObjectItemsControl) is ScrollViewer scrollViewer)
		    {
			    var multiBinding = new MultiBinding() {Converter = new JCVirtualizedListMaxHeightConverter()};
			    
				multiBinding.Bindings.Add(new Binding {ElementName = "PART_JCBusinessObjectItemsControlTemplate", Path = new PropertyPath(ActualHeightProperty)});
				multiBinding.Bindings.Add( new Binding { ElementName = "PART_JCBusinessObjectItemsControlHeaders", Path = new PropertyPath(ActualHeightProperty) });
				multiBinding.Bindings.Add( new Binding { ElementName = "PART_AddNewItem", Path = new PropertyPath(ActualHeightProperty) });
				multiBinding.NotifyOnSourceUpdated = true;

				// MaxHeight comes from the converter over the live ActualHeight of the three named
				// elements, so it is recomputed whenever any of them resizes.
				scrollViewer.SetBinding(MaxHeightProperty, multiBinding);

		    }
	    }
    }
}
