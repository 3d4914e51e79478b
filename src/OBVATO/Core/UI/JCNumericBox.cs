using System;
using System.Windows;
using System.Windows.Controls;
using System.Globalization;
using System.Windows.Input;
using System.Text.RegularExpressions;

namespace OBVATO.Core.UI
{
    /// <summary>
    /// Generic numeric control to use when more
    /// flexibility is needed than using an integer NumericUpDown.
    /// </summary>
    public abstract class JCNumericBox<T> : JCNumericBase where T : struct, IFormattable, IComparable<T>
    {
        #region Public Properties

        /// <summary>
        /// The DependencyProperty for the JCNumericBox Value
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register(
                "Value",
                typeof(object),
                typeof(JCNumericBox<T>),
                new FrameworkPropertyMetadata(
                    null,
                    FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                    OnValueChanged,
                    null,
                    false,
                    System.Windows.Data.UpdateSourceTrigger.PropertyChanged));

        /// <summary>
        /// The DependencyProperty for the JCNumericBox MinValue
        /// </summary>
        public static readonly DependencyProperty MinimumProperty =
            DependencyProperty.Register(
                "Minimum",
                typeof(T),
                typeof(JCNumericBox<T>),
                new UIPropertyMetadata(default(T)));

        /// <summary>
        /// The DependencyProperty for the JCNumericBox MaxValue
        /// </summary>
        public static readonly DependencyProperty MaximumProperty =
            DependencyProperty.Register(
                "Maximum",
                typeof(T),
                typeof(JCNumericBox<T>),
                new UIPropertyMetadata(default(T)));

        /// <summary>
        /// The DependencyProperty for the JCNumericBox Format Expression
        /// </summary>
        public static readonly DependencyProperty FormatExpressionProperty =
            DependencyProperty.Register(
                "FormatExpression",
                typeof(string),
                typeof(JCNumericBox<T>),
                new UIPropertyMetadata("G", OnFormatExpressionChanged));

        /// <summary>
        /// Returns the validation expression.
        /// </summary>
        protected abstract string ValidationExpression { get; }
        
        /// <summary>
        /// When implemented, parses the given string and returns an instance of T
        /// representative of the data.
        /// </summary>
        protected abstract T Parse(string stringValue);
        
        /// <summary>
        /// When implemented, converts the given value into the
        /// data type of T if possible.
        /// </summary>
        protected abstract T? Convert(object value);
        #endregion //Public Properties

        #region DependencyProperties

        /// <summary>
        /// Gets/Sets the value of the numeric input box
        /// </summary>
        public object Value
        {
            get
            {
                return GetValue(ValueProperty);
            }
            set
            {
                SetValue(ValueProperty, value);
            }
        }

        /// <summary>
        /// Called when the value property changes.
        /// </summary>
        private static void OnValueChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            JCNumericBox<T> numericControl = o as JCNumericBox<T>;

            if (numericControl != null)
            {
                numericControl.OnValueChanged();
            }
        }

        /// <summary>
        /// Formats the numeric value represetation
        /// </summary>
        protected virtual void OnValueChanged()
        {
            if (Value == null)
            {
                m_value = null;
            }
            else
            {
                // Value is typed object, so a bound value of another type passes through the
                // subclass Convert; a null result there leaves no displayed number.
                m_value = Convert(Value);                
            }

            // While the user is typing, the text is not rewritten from the value, so formatting
            // never moves the caret mid-edit.
            if (!IsKeyboardFocusWithin)
            {
                SyncTextBox();
            }
        }

        /// <summary>
        /// On gotting keyboard focus, syncs the textbox
        /// </summary>
        /// <param name="e"></param>
        protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnGotKeyboardFocus(e);
            // Entering the box redraws the text from the stored value, replacing whatever partial
            // text was left.
            SyncTextBox();
        }

        /// <summary>
        /// Gets/Sets the minimum value of the input box
        /// </summary>
        public T Minimum
        {
            get
            {
                return (T)GetValue(MinimumProperty);
            }
            set
            {
                SetValue(MinimumProperty, value);
            }
        }

        /// <summary>
        /// Gets/Sets the maximum value of the input box
        /// </summary>
        public T Maximum
        {
            get
            {
                return (T)GetValue(MaximumProperty);
            }
            set
            {
                SetValue(MaximumProperty, value);
            }
        }

        /// <summary>
        /// Called when the format expression property changes.
        /// </summary>
        private static void OnFormatExpressionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            JCNumericBox<T> numericControl = d as JCNumericBox<T>;

            if (numericControl != null)
            {
                numericControl.SyncTextBox();
            }
        }

        /// <summary>
        /// Gets/Sets the format expression of the input box
        /// </summary>
        public string FormatExpression
        {
            get
            {
                return (string)GetValue(FormatExpressionProperty);
            }
            set
            {
                SetValue(FormatExpressionProperty, value);
            }
        }

        /// <summary>
        /// Updates the metadata for the specialized NumericBox (IntNumericBox)
        /// </summary>
        /// <param name="type">Type of the input (int) for which to update the metadata</param>
        protected static void UpdateMetadata(Type type, T minValue, T maxValue)
        {
            // Subclasses call this from a static constructor to give their own type limits, since
            // default(T) would make both bounds zero.
            MaximumProperty.OverrideMetadata(type, new FrameworkPropertyMetadata(maxValue));
            MinimumProperty.OverrideMetadata(type, new FrameworkPropertyMetadata(minValue));
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Constructs the numeric control.
        /// </summary>
        public JCNumericBox()
        {
            // Add an event handler when Pasting.
            DataObject.AddPastingHandler(this, OnClipboardPaste);
        }

        #endregion //Constructor

        #region JCNumericBase Overrides

        /// <summary>
        /// Overridden so that when the original key is the period ".", and the
        /// current culture's number decimal separator is not ".", the culture's
        /// separator is inserted instead.
        /// </summary>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            // If the original character is a period ".", and 
            // the period is not the current culture's number 
            // decimal separator, we will manually add the 
            // decimal separator to the textbox.
            if (e.Key == Key.OemPeriod || e.Key == Key.Decimal)
            {
                // The check uses the currency separator, not the number separator; in cultures
                // where they differ the inserted character follows the currency one.
                if (!CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator.Equals("."))
                {                    
                    // The key is consumed here, so the base class never sees the period.
                    e.Handled = true;

                    if (!Validate(CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator))
                    {
                        return;
                    }

                    if (string.IsNullOrEmpty(SelectedText))
                    {
                        int index = this.CaretIndex; //Obtain our caret index
                        Text = Text.Insert(index, CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator);
                        CaretIndex = index + 1;        //Restore our caret index
                    }
                    else
                    {
                        SelectedText = CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator;
                        // After replacing a selection the caret goes to the end of the inserted
                        // separator.
                        CaretIndex = SelectionStart + SelectedText.Length;
                    }
                    return;
                }
            }

            base.OnPreviewKeyDown(e);
        }

        /// <summary>
        /// Overridden to verify it into a valid character based off the
        /// validation expression.
        /// </summary>
        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            // Validation runs on the text as it would look after this input, not on the single
            // character alone.
            string newContent = e.Text;

            if (!Validate(newContent))
            {
                e.Handled = true;
                return;
            }

            base.OnPreviewTextInput(e);
        }

        /// <summary>
        /// Overridden to format the text after each change and update the value.
        /// </summary>
        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            Format();
            base.OnTextChanged(e);
        }

        /// <summary>
        /// Remove the focus
        /// </summary>
        protected override void OnLostFocus(RoutedEventArgs e)
        {
            SyncTextBox();
            base.OnLostFocus(e);
        }

        /// <summary>
        /// On paste, convert the period to our current cultures number decimal separator.
        /// </summary>
        /// <param name="sender">Event Sender</param>
        /// <param name="e">EventArgs</param>
        private void OnClipboardPaste(object sender, DataObjectPastingEventArgs e)
        {
            string pasteData = e.SourceDataObject.GetData(e.FormatToApply) as string;

            if (!string.IsNullOrEmpty(pasteData))
            {
                var dataObject = new DataObject();
                // Periods in pasted text become the culture separator before validation, so "1.5"
                // pastes as "1,5" where the comma is the separator.
                dataObject.SetData(DataFormats.Text, pasteData.Replace(".", CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator));
                e.DataObject = dataObject;
            }

            // Cancel the "paste" command
            if (!string.IsNullOrEmpty(pasteData) && !Validate(pasteData.Replace(".", CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator)))
            {
                e.CancelCommand();
            }
        }

        /// <summary>
        /// Validate the new content of the text box.
        /// </summary>
        /// <param name="newContent">Content to validate</param>
        /// <returns>true if valid, false if otherwise</returns>
        private bool Validate(string newContent)
        {
            //Obtain our new text based off where we are
            string newText = string.Empty;

            if (!string.IsNullOrEmpty(SelectedText))
            {
                // The candidate text replaces the selection; with no selection, the new content is
                // inserted at the caret.
                string left = Text.Substring(0, SelectionStart);
                string right = Text.Substring(SelectionStart + SelectionLength, Text.Length - (SelectionStart + SelectionLength));
                newText = left + newContent + right;
            }
            else
            {
                string left = Text.Substring(0, CaretIndex);
                string right = Text.Substring(CaretIndex, Text.Length - CaretIndex);

                newText = left + newContent + right;
            }

            //Verify our Regular expression
            Regex regex = new Regex(ValidationExpression);

            // The pattern must accept partial input such as an empty string or a lone separator,
            // or typing a number one key at a time is blocked.
            if (regex.IsMatch(newText))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Format the new content of the textbox.
        /// </summary>
        private void Format()
        {
            if (!string.IsNullOrEmpty(Text))
            {
                // Parse sees any text the regex allowed, including partial input, so subclasses
                // must handle that.
                T parsed = Parse(Text);

                //Apply min/max limits.
                if (parsed.CompareTo(Minimum) < 0)
                {
                    parsed = Minimum;
                }

                if (parsed.CompareTo(Maximum) > 0)
                {
                    parsed = Maximum;
                }
                
                //Update value.
                Value = parsed;
            }
            else
            {
                // Empty text sets Value to default(T), such as zero, not null.
                Value = default(T);
            }         
        }

        /// <summary>
        /// Sets the textbox to the correct display, based off our
        /// current value.
        /// </summary>
        private void SyncTextBox()
        {
            // A format expression invalid for T leaves the text unchanged instead of throwing.
            try
            {
                string displayData = string.Empty;

                if (m_value.HasValue)
                {
                    displayData = m_value.Value.ToString(FormatExpression, CultureInfo.CurrentCulture);
                }

                Text = displayData;
            }
            catch (FormatException)
            {
            }
        }

        /// <summary>
        /// Last converted value; the display is always rebuilt from this, not from Value.
        /// </summary>
        private T? m_value;
        #endregion

    }



}
