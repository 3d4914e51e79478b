/*
 * Sets up an edit control that, once loaded, limits the height of the scroll viewer inside its
 * items control's template. A converter derives that limit from the actual heights of three named
 * elements, so the limit follows them as they resize.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using OBVATO.Core.UI;
namespace OBVATO.Business.UI
{
    public partial class ActivityCodeMappingEditControl : JCCoreControl
    {
        public ActivityCodeMappingEditControl()
        {
            InitializeComponent();

            Loaded += ActivityCodeMappingEditControl_Loaded;
        }

        private void ActivityCodeMappingEditControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The template is looked up in Loaded because its parts only exist after the template
            // is applied. The result is null if the part is absent or is not a ScrollViewer.
            ScrollViewer scrollViewer = PART_JCBusinessObjectItemsControl.Template.FindName("PART_Scrollviewer", PART_JCBusinessObjectItemsControl) as ScrollViewer;

            // Without the part, no limit is set and the viewer keeps whatever height its template
            // gives it.
            if (scrollViewer != null)
            {
                MultiBinding multiBinding = new MultiBinding();
                multiBinding.Converter = new JCVirtualizedListMaxHeightConverter();
                multiBinding.Bindings.Add(new Binding("ActualHeight") { ElementName = "PART_JCBusinessObjectItemsControlTemplate" });
                multiBinding.Bindings.Add(new Binding("ActualHeight") { ElementName = "PART_JCBusinessObjectItemsControlHeaders" });
                multiBinding.Bindings.Add(new Binding("ActualHeight") { ElementName = "PART_AddNewItem" });
                multiBinding.NotifyOnSourceUpdated = true;

                // This binding replaces any MaxHeight set locally on the viewer.
                scrollViewer.SetBinding(ScrollViewer.MaxHeightProperty, multiBinding);
            }
        }
    }
}
