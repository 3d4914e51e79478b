/*
 * For a control holding text boxes, this puts the caret at the end of a TextBox's text when it
 * gets keyboard focus or is double-clicked. A left click on a TextBox or PasswordBox that does not
 * yet have focus only gives it focus, so the caret is not placed at the clicked point. A read-only
 * TextBox gets no handlers.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Windows.Media;

namespace OBVATO.Core.UI
{
    public class JCEndOfTextOnFocusBehavior : Behavior<Control>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            if (AssociatedObject is TextBox && (AssociatedObject as TextBox).IsReadOnly)
            {
                return;
            }

            AssociatedObject.PreviewMouseLeftButtonDown += AssociatedObject_MouseLeftButtonDown;
            AssociatedObject.GotKeyboardFocus += MoveCurretToEnd;
            AssociatedObject.MouseDoubleClick += MoveCurretToEnd;
        }

        void MoveCurretToEnd(object sender, RoutedEventArgs e)
        {
            // Uses OriginalSource, so it also works when the associated control only contains the
            // TextBox; a PasswordBox that gets focus is left alone.
            var tb = e.OriginalSource as TextBox;
            if (tb != null)
            {
                tb.CaretIndex = tb.Text.Length;
            }
        }

        private void AssociatedObject_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Walks up from the clicked element to the nearest TextBox or PasswordBox; clicks on
            // something that is not a UIElement yield null and are ignored.
            DependencyObject myDependencyObject = e.OriginalSource as UIElement;

            while (myDependencyObject != null)
            {
                if (myDependencyObject is TextBox || myDependencyObject is PasswordBox)
                    break;
                myDependencyObject = VisualTreeHelper.GetParent(myDependencyObject);
            }
            if (myDependencyObject != null)
            {
                var control = (Control)myDependencyObject;

                // The click is marked handled only when it moves focus; clicks inside a box that
                // already has focus place the caret as usual. Focus then raises GotKeyboardFocus,
                // which moves the caret to the end.
                if (!control.IsKeyboardFocusWithin)
                {
                    control.Focus();
                    e.Handled = true;
                }
            }
        }
    }
}
