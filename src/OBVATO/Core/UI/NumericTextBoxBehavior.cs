/*
 * Restricts a TextBox to text shaped like a signed decimal number. Setting the attached IsActive
 * property to true adds one instance of the behavior to the element, and setting it to false
 * removes it. Once attached, the behavior checks typed text, pasted text and the period keys by
 * building the text the box would hold after the edit and matching it against a pattern before the
 * edit is let through. Input that does not match is blocked rather than corrected.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Linq;
using System.Globalization;

namespace OBVATO.Core.UI
{
    public class NumericTextBoxBehavior : Behavior<TextBox>
    {
        /// <summary>
        /// The default is false; each change runs OnIsActiveChanged, which attaches or detaches the
        /// behavior.
        /// </summary>
        public static readonly DependencyProperty IsActiveProperty =
           DependencyProperty.RegisterAttached("IsActive", typeof(bool), typeof(NumericTextBoxBehavior), new PropertyMetadata(false, OnIsActiveChanged));

        protected override void OnAttached()
        {
            base.AssociatedObject.PreviewTextInput += OnPreviewTextInput;
            // Numbers are shown right-aligned while the behavior is attached.
            base.AssociatedObject.HorizontalContentAlignment = HorizontalAlignment.Right;
            base.AssociatedObject.PreviewKeyDown += AssociatedObject_PreviewKeyDown;
            DataObject.AddPastingHandler(base.AssociatedObject, OnClipboardPaste);
        }
        protected override void OnDetaching()
        {
            base.AssociatedObject.PreviewTextInput -= OnPreviewTextInput;
            base.AssociatedObject.PreviewKeyDown -= AssociatedObject_PreviewKeyDown;
            DataObject.RemovePastingHandler(base.AssociatedObject, OnClipboardPaste);
            base.OnDetaching();
        }
        void AssociatedObject_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.OemPeriod || e.Key == Key.Decimal)
            {
                // Where the culture's currency decimal separator is not a period, the period key
                // types that separator instead, and e.Handled stops the period itself from being
                // entered. With a comma separator, pressing the key in "12" with the caret at the
                // end gives "12,".
                if (!CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator.Equals("."))
                {
                    e.Handled = true;

                    if (!Validate(CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator))
                    {
                        return;
                    }

                    // The separator is inserted at the caret, and the caret is moved one place
                    // past it.
                    int caretIndex = base.AssociatedObject.CaretIndex;
                    base.AssociatedObject.Text = base.AssociatedObject.Text.Insert(caretIndex, CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator);
                    base.AssociatedObject.CaretIndex = caretIndex + 1;
                }
            }
        }

        void OnClipboardPaste(object sender, DataObjectPastingEventArgs e)
        {
            // Data that is not a string, or is empty, is let through unchecked.
            string s = e.SourceDataObject.GetData(e.FormatToApply) as string;
            if (!string.IsNullOrEmpty(s) && !Validate(s))
            {
                e.CancelCommand();
            }
        }

        void OnPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (!Validate(e.Text))
            {
                e.Handled = true;
            }
        }
        
        bool Validate(string newContent)
        {
            string content = string.Empty;

            // With a selection, the new text replaces it; otherwise it is inserted at the caret.
            // For "12.5" with "2." selected and "7" typed, the candidate is "175".
            if (!string.IsNullOrEmpty(AssociatedObject.SelectedText))
            {
                string currentContentBeforeSelection = AssociatedObject.Text.Substring(0, AssociatedObject.SelectionStart);
                string currentContentAfterSelection = AssociatedObject.Text.Substring(AssociatedObject.SelectionStart + AssociatedObject.SelectionLength, AssociatedObject.Text.Length - (AssociatedObject.SelectionStart + AssociatedObject.SelectionLength));
                content = currentContentBeforeSelection + newContent + currentContentAfterSelection;
            }
            else
            {
                string currentContentBeforeCaret = AssociatedObject.Text.Substring(0, AssociatedObject.CaretIndex);
                string currentContentAfterCaret = AssociatedObject.Text.Substring(AssociatedObject.CaretIndex, AssociatedObject.Text.Length - AssociatedObject.CaretIndex);
                content = currentContentBeforeCaret + newContent + currentContentAfterCaret;
            }

            // Allow an optional leading sign, digits, and at most one period (.) or comma (,) followed by digits.
            Regex expr = new Regex(@"^([-+]?)(\d*)([.,]?)(\d*)$");

            // Every part of the pattern is optional, so partial entries such as "", "-" or "3."
            // are accepted while typing. A second separator fails: "1.2" plus "." gives "1.2.".
            if (expr.IsMatch(content))
            {
                return true;
            }

            return false;
        }

        public static bool GetIsActive(FrameworkElement control)
        {
            return (bool)control.GetValue(IsActiveProperty);
        }

        public static void SetIsActive(FrameworkElement control, bool value)
        {
            control.SetValue(IsActiveProperty, value);
        }

        private static void OnIsActiveChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var behaviors = Interaction.GetBehaviors(d);

            if ((bool)e.NewValue)
            {
                // Checked first so that repeated true values never attach a second instance.
                if (!behaviors.OfType<NumericTextBoxBehavior>().Any())
                {
                    behaviors.Add(new NumericTextBoxBehavior());
                }
            }
            else
            {
                // Iterates over a copy because removing from the collection while enumerating it
                // directly would throw.
                foreach (var behavior in behaviors.ToArray())
                {
                    if (behavior is NumericTextBoxBehavior)
                    {
                        behaviors.Remove(behavior);
                    }
                }
            }
        }
    }
}
