/*
 * Sets the starting keyboard focus when the control loads for a new matter. If any part of the
 * matter's number expression is still empty, focus goes to that part's text box. Otherwise it goes
 * to the FirstFocus element. Matters that are not new get no automatic focus.
 */
using OBVATO.Business.Model;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace OBVATO.Business.UI
{
    /// <summary>
    /// Interaction logic for JCMatterIdControl.xaml
    /// </summary>
    public partial class JCMatterIdControl : JCCoreControl
    {
        public JCMatterIdControl()
        {
            InitializeComponent();

            this.Loaded += JCMatterIdControl_Loaded;
        }

        private void JCMatterIdControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Nothing happens unless the DataContext is a MatterEditView whose model is new.
            if (this.DataContext != null && this.DataContext is MatterEditView && (this.DataContext as MatterEditView).Model.IsNew)
            {
                var matter = (this.DataContext as MatterEditView).Model as MatterModel;
                if (matter != null && matter.NumberParts.NumberExpressionPart != null)
                {
                    // An empty part takes priority over FirstFocus, and the return skips the
                    // default focus below.
                    if (matter.NumberParts.NumberExpressionPart.Any(x => string.IsNullOrEmpty(x.Part)))
                    {
                        FocusEmptyExpressionParts(matter.NumberParts.NumberExpressionPart);
                        return;
                    }
                }

                // Queued at Input priority so focus is set after the current load pass rather than
                // inside it.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    this.FirstFocus.Focus();
                }), DispatcherPriority.Input);
            }
        }

        /// <summary>
        /// Example: with parts "A", "", "", the first empty part is at index 1, so the second
        /// container is searched and its first text box with empty Text is focused.
        /// </summary>
        private void FocusEmptyExpressionParts(Utilities.ObservableItemCollection<NumberExpressionPart> parts)
        {
            // First cannot fail here because the caller only calls this after Any has found an
            // empty part.
            var emptyPart = parts.First(x => string.IsNullOrEmpty(x.Part));
            var index = parts.IndexOf(emptyPart);
            // Looking up the container by index relies on the items control listing the parts in
            // the same order as the collection.
            var emptyPartsControls = this.ExpressionsPartItemsControl.ItemContainerGenerator.ContainerFromIndex(index).GetVisualChildren<TextBox>();
            TextBox emptyTextBox = null;
            foreach (var control in emptyPartsControls)
            {
                var textBox = control as TextBox;
                if (string.IsNullOrEmpty(textBox.Text))
                {
                    emptyTextBox = textBox;
                    break;
                }
            }

            // Only the focusing is deferred, and if no text box in that row is empty, nothing gets
            // focus.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (emptyTextBox != null)
                {
                    emptyTextBox.Focus();
                }
            }), DispatcherPriority.Input);
        }
    }
}
