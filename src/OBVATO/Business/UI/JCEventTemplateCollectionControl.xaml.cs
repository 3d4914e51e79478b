/*
 * Code-behind for a control that lists event templates. When the control loads, it limits the
 * height of the scroll viewer inside the items control's template. It does this with a
 * multi-binding over three named elements' heights. When a code text box loses focus, the typed
 * code is matched to an activity definition. If a different definition matches, it is assigned to
 * the template, and both the box text and the model's string are updated.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using OBVATO.Core.UI;
using OBVATO.Core.DataObjects;
using OBVATO.Core.BusinessTools;
using OBVATO.Classes;

namespace OBVATO.Business.UI
{
    public partial class JCEventTemplateCollectionControl : JCCoreControl
    {


        #region ctor
        /// <summary>
        /// Contructor
        /// </summary>
        public JCEventTemplateCollectionControl()
        {
            this.InitializeComponent();
            // The scroll viewer is searched for in Loaded; if the template part is not found, no
            // height limit is bound.
            this.Loaded += this.JCEventTemplateCollectionControl_Loaded;
        }
        void JCEventTemplateCollectionControl_Loaded(object sender, RoutedEventArgs e)
        {
            var viewer = PART_JCBusinessObjectItemsControl.Template.FindName("PART_Scrollviewer", PART_JCBusinessObjectItemsControl) as ScrollViewer;

            if (viewer != null)
            {
                MultiBinding mb = new MultiBinding();
                mb.Converter = new JCVirtualizedListMaxHeightConverter();

                // The converter receives these three ActualHeight values in this order, so
                // reordering the bindings changes its input.
                mb.Bindings.Add(new Binding("ActualHeight") { ElementName = "PART_JCBusinessObjectItemsControlTemplate" });
                mb.Bindings.Add(new Binding("ActualHeight") { ElementName = "PART_JCBusinessObjectItemsControlHeaders" });
                mb.Bindings.Add(new Binding("ActualHeight") { ElementName = "PART_AddNewItem" });
                mb.NotifyOnSourceUpdated = true;

                viewer.SetBinding(FrameworkElement.MaxHeightProperty, mb);
            }
        }

        private void CodeTxt_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox txt = sender as TextBox;
            // Ignores events from non-TextBox senders and from boxes whose DataContext is not a
            // JCEventTemplateModel.
            if (txt == null || !(txt.DataContext is JCEventTemplateModel))
                return;

            var eventTemplateModel = txt.DataContext as JCEventTemplateModel;
            EventTemplate eventTemplate = eventTemplateModel.Data;
            string s = txt.Text;
            var activityDef = EventHelper.LookForSimilarActivityCode(eventTemplate.Context, s, true);
            // When no definition matches, or the match already is the template's definition, the
            // typed text and the template stay as they are.
            if (activityDef != null && eventTemplate.ActivityDefinitionId != activityDef.Id)
            {
                eventTemplate.ActivityDefinition = activityDef;

                // Replaces what was typed with the matched definition's own Code and shows its
                // description through the model.
                txt.Text = eventTemplate.ActivityDefinition.Code;
                eventTemplateModel.StringValue = eventTemplate.ActivityDefinition.Description.Value;
            }

        }





        #endregion
    }
}
