/*
 * Combo box that shows its text in a read-only text box, opens its drop-down when focused, and
 * writes its selection bindings back only on lost focus. The template parts are looked up on
 * demand and adjusted after the template is applied and after each selection change, so the text
 * never shows as highlighted.
 */
using System;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace OBVATO.Core.UI
{
    public class JCComboBox : ComboBox
    {
        static JCComboBox()
        {
            // SelectedItem and SelectedValue bind two way by default and update their source on
            // LostFocus, so moving through the list does not push each intermediate selection to
            // the source.
            Selector.SelectedItemProperty.OverrideMetadata(typeof(JCComboBox), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, null, null, true, System.Windows.Data.UpdateSourceTrigger.LostFocus));
            Selector.SelectedValueProperty.OverrideMetadata(typeof(JCComboBox), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, null, null, true, System.Windows.Data.UpdateSourceTrigger.LostFocus));
        }
        public JCComboBox()
        {
            // IsEditable makes the template supply PART_EditableTextBox, which OnApplyTemplate
            // then makes read-only, so text is displayed but cannot be typed.
            this.IsEditable = true;
            this.GotFocus += new RoutedEventHandler(JCComboBox_GotFocus);
        }
        private void JCComboBox_GotFocus(object sender, RoutedEventArgs e)
        {
            // The call is queued at Input priority, so the drop-down opens after the focus change
            // has been processed rather than in the middle of it.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                this.IsDropDownOpen = true;
                if (this.EditableTextBox != null)
                {
                    // Clearing the selection length removes the highlight that focusing an
                    // editable combo box puts on its text.
                    this.EditableTextBox.SelectionLength = 0;
                }

            }), System.Windows.Threading.DispatcherPriority.Input);
        }
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            if (this.EditableTextBox != null)
            {
                this.EditableTextBox.IsReadOnly = true;
                this.EditableTextBox.SelectionLength = 0;
            }


        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            if (this.EditableTextBox != null)
            {
                this.EditableTextBox.SelectionLength = 0;
            }
           
        }

        protected Popup PopupPart
        {
            // Template parts are fetched on every access. They are null before the template is
            // applied or when the template lacks that part.
            get { return this.GetTemplateChild("PART_Popup") as Popup; }
        }

        protected TextBox EditableTextBox
        {
            get { return this.GetTemplateChild("PART_EditableTextBox") as TextBox; }
        }
        
    }



}
