/*
 * Editable combo box that filters its items as the user types. Each text change stores a
 * normalized copy of the text in m_filterText. Filter, attached to the default collection view of
 * ItemsSource, keeps the items whose text, from some word onward, starts with that copy. Gaining
 * focus opens the dropdown. Losing focus clears the filter and then keeps the chosen item, picks
 * the first match, or writes the typed text into SelectedValue, depending on SelectClosestMatch.
 * Selection changes unhook the TextChanged handler while the base class updates the text, so
 * choosing an item does not refilter the list.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.UI
{
    public class JCFilteredComboBox : ComboBox
    {
        public static readonly DependencyProperty SelectClosestMatchProperty;

        static JCFilteredComboBox()
        {
            // Defaults to true: on lost focus with no selection, the first visible item is chosen
            // rather than the raw typed text.
            SelectClosestMatchProperty = DependencyProperty.Register("SelectClosestMatch", typeof(bool), typeof(JCFilteredComboBox), new PropertyMetadata(true));

            // Selection binds two-way but reaches the source only on lost focus, so the temporary
            // SelectedIndex = -1 set by RefreshFilter while typing is not pushed to the bound
            // property.
            Selector.SelectedItemProperty.OverrideMetadata(typeof(JCFilteredComboBox), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, null, null, true, UpdateSourceTrigger.LostFocus));
            Selector.SelectedValueProperty.OverrideMetadata(typeof(JCFilteredComboBox), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, null, null, true, UpdateSourceTrigger.LostFocus));
        }

        public bool SelectClosestMatch
        {
            get
            {
                return (bool)GetValue(SelectClosestMatchProperty);
            }
            set
            {
                SetValue(SelectClosestMatchProperty, value);
            }
        }





        /// <summary>
        /// Normalized typed text. When empty, Filter lets every item through.
        /// </summary>
        protected string m_filterText = string.Empty;

        public JCFilteredComboBox()
        {
            IsEditable = true;
            // Built-in text search stays off; EditableTextBox_TextChanged filters only while it is
            // disabled.
            IsTextSearchEnabled = false;
            PreviewKeyDown += JCFilteredComboBox_PreviewKeyDown;
            GotFocus += JCFilteredComboBox_GotFocus;
            Loaded += JCFilteredComboBox_Loaded;
            Unloaded += JCFilteredComboBox_Unloaded;
        }
        void JCFilteredComboBox_Loaded( object sender, RoutedEventArgs e)
        {
            // The template is applied first so PART_EditableTextBox exists. Handlers are removed
            // before being added so that repeated Loaded events never attach them twice.
            ApplyTemplate();
            if (EditableTextBox != null)
            {
                EditableTextBox.TextChanged -= EditableTextBox_TextChanged;
                EditableTextBox.TextChanged += EditableTextBox_TextChanged;
            }
            if (ItemsSource != null)
            {
                ICollectionView view = CollectionViewSource.GetDefaultView(ItemsSource);
                view.Filter -= Filter;
                view.Filter += Filter;
            }

        }

        void JCFilteredComboBox_Unloaded(object sender, RoutedEventArgs e)
        {
            if (ItemsSource != null)
            {
                ICollectionView view = CollectionViewSource.GetDefaultView(ItemsSource);
                // The default view belongs to the collection, not to this control, so the filter
                // is detached to stop it affecting other views of the same source.
                view.Filter -= Filter;
            }
        }

        protected override void OnIsKeyboardFocusWithinChanged(DependencyPropertyChangedEventArgs e)
        {
            try
            {
                base.OnIsKeyboardFocusWithinChanged(e);
            }
            catch
            {
                //suppress the error that we occasionally have when nav buttons are too fast.
            }
        }


        private void JCFilteredComboBox_GotFocus(object sender, RoutedEventArgs e)
        {
            if (IsEditable)
            {
                // Opening is queued at Input priority instead of done inline, and it is skipped if
                // the control is no longer visible by the time it runs.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (IsVisible)
                    {
                        IsDropDownOpen = true;
                    }
                }), System.Windows.Threading.DispatcherPriority.Input);
            }
        }


        void JCFilteredComboBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // When all the text is selected, a typed character starts a fresh filter instead of
            // being appended; Tab, Return, arrow or paging keys, modifier keys and Ctrl or Alt
            // shortcuts leave the text alone.
            if (IsEditable && e.Key != Key.Tab && e.Key != Key.Return && !IsNavigationKey(e.Key) && !IsModifierKey(e.Key) && (Keyboard.Modifiers & (ModifierKeys.Control | ModifierKeys.Alt)) == 0 && EditableTextBox != null && EditableTextBox.SelectedText == EditableTextBox.Text)
            {
                EditableTextBox.Text = string.Empty;
            }
        }

        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnLostKeyboardFocus(e);

            if (IsEditable)
            {
                // Free-text case. With SelectClosestMatch off, a selection of "Paris" and typed
                // text "Par" clear the selection and the filter, then SelectedValue becomes "Par".
                if (!SelectClosestMatch && SelectedValue != null && SelectedValue.ToString() != Text)
                {
                    string newValue = Text;
                    SelectedIndex = -1;
                    m_filterText = string.Empty;
                    SelectedValue = newValue;
                }
                else
                {
                    // The index is saved, cleared and restored around the filter reset, so the
                    // selection is applied again after m_filterText is emptied.
                    int index = SelectedIndex;
                    SelectedIndex = -1;
                    m_filterText = string.Empty;
                    SelectedIndex = index;

                    if (SelectedIndex == -1 && !string.IsNullOrEmpty(Text))
                    {
                        // The view is refreshed only further down, so it still holds the filtered
                        // items here and index 0 is the first match for the typed text.
                        if (SelectClosestMatch)
                        {
                            SelectedIndex = 0;
                        }
                        else
                        {
                            SelectedValue = Text;
                        }
                    }
                }

                // Refreshing with an empty m_filterText restores the full list. This only happens
                // once focus has left the whole control, including its popup.
                if (!IsKeyboardFocusWithin && ItemsSource != null)
                {
                    CollectionViewSource.GetDefaultView(ItemsSource).Refresh();
                }
            }

        }
        

        protected override void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            // The new source's view gets the filter and the old one loses it, so only the current
            // source is filtered.
            if (newValue != null)
            {
                ICollectionView view = CollectionViewSource.GetDefaultView(newValue);
                view.Filter += Filter;
            }

            if (oldValue != null)
            {
                ICollectionView view = CollectionViewSource.GetDefaultView(oldValue);
                view.Filter -= Filter;
            }

            base.OnItemsSourceChanged(oldValue, newValue);
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            try
            {

                if (EditableTextBox != null)
                {
                    // The base implementation can rewrite the text for the new selection. With the
                    // handler detached, that rewrite does not refilter the list, and finally
                    // reattaches it even if the base call throws.
                    EditableTextBox.TextChanged -= EditableTextBox_TextChanged;
                }
                base.OnSelectionChanged(e);
            }
            finally
            {
                if (EditableTextBox != null)
                {
                    EditableTextBox.TextChanged += EditableTextBox_TextChanged;
                }

            }
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            base.OnKeyUp(e);
            if (IsEditable)
            {
                // Down from the text box with the list open moves focus to the combo box so
                // further arrows step through items, selecting the first item when nothing is
                // selected.
                if (e.Key == Key.Down && IsDropDownOpen && Keyboard.FocusedElement is TextBox && Items.Count > 0)
                {
                    if (SelectedIndex == -1 || SelectedIndex == 0)
                    {
                        Keyboard.Focus(this);
                        if (SelectedIndex == -1)
                        {
                            SelectedIndex = 0;
                        }
                    }
                }
                if ((Keyboard.FocusedElement is TextBox) && (e.OriginalSource is TextBox))
                {
                    TextBox tb = e.OriginalSource as TextBox;
                    // A single, fully selected character is deselected with the caret after it.
                    // Otherwise PreviewKeyDown would see all the text selected and clear it on the
                    // next keystroke.
                    if (tb.Text.Length == 1 && tb.SelectionLength == 1)
                    {
                        tb.SelectionLength = 0;
                        tb.SelectionStart = 1;
                    }
                }
            }
        }

        #region ControlPart

        public Popup PopupPart
        {
            get
            {
                // Template parts are looked up on every access and are null before the template is
                // applied or if it lacks the part.
                return GetTemplateChild("PART_Popup") as Popup;
            }
        }

        protected TextBox EditableTextBox
        {
            get
            {
                return GetTemplateChild("PART_EditableTextBox") as TextBox;
            }
        }

        #endregion

        #region Filter related methods

        protected void EditableTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Filtering runs on every keystroke against the lower-cased, trimmed text after
            // RemoveDiatrics.
            m_filterText = Text.RemoveDiatrics().ToLower().Trim();
            // Update the filter if we can be filtered.
            if (!IsTextSearchEnabled)
            {
                RefreshFilter();
            }
        }


        protected virtual void RefreshFilter()
        {
            // The view is refreshed only when at least one item would pass. If nothing matches,
            // the list and selection keep their previous state.
            if (ItemsSource != null && ItemsSource.Cast<object>().Any(Filter))
            {
                ICollectionView view = CollectionViewSource.GetDefaultView(ItemsSource);
                view.Refresh();
                SelectedIndex = -1;
                IsDropDownOpen = true;
            }
        }

        protected virtual bool Filter(object value)
        {
            if (string.IsNullOrEmpty(m_filterText))
            {
                return true;
            }
            else if (value != null && !string.IsNullOrEmpty(value.ToString().Trim()))
            {
                // Words are split on spaces, backslashes and slashes. For an item "North
                // York\Toronto" the suffixes tried are "north york toronto", "york toronto" and
                // "toronto", so the filter "york t" matches while "ork" does not.
                string[] words = value.ToString().RemoveDiatrics().ToLower().Split(new char[] { ' ', '\\', '/' }, StringSplitOptions.RemoveEmptyEntries);

                for (int i = 0; i < words.Length; ++i)
                {
                    if (string.Join(" ", words.Skip(i)).StartsWith(m_filterText))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        #endregion
        private bool IsNavigationKey(Key key)
        {
            // Relies on the Key enum order: PageUp through Down covers PageUp, PageDown, End, Home
            // and the four arrow keys.
            if (key >= Key.PageUp && key <= Key.Down)
                return true;

            return false;
        }

        private bool IsModifierKey(Key key)
        {
            // Key.System is reported for keys pressed with Alt, so Alt combinations also count as
            // modifiers here.
            return key == Key.LeftCtrl || key == Key.RightCtrl || key == Key.LeftShift || key == Key.RightShift
                || key == Key.LeftAlt || key == Key.RightAlt || key == Key.System || key == Key.LWin || key == Key.RWin;
        }

    }
}
