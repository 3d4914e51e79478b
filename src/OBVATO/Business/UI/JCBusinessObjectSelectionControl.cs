/*
 * Lets the user pick a business object by typing into a search box or pressing a list button, and
 * stores the chosen numeric id in the two-way BusinessObjectId property. Typing only marks the
 * control dirty. The id is looked up through the subclass's GetBusinessObjectId when the box loses
 * focus or the list button is clicked, and the box is then reset to SearchText. A change of id
 * re-evaluates SearchText and recomputes whether the edit button is enabled. OnApplyTemplate finds
 * the template parts and wires their handlers.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using OBVATO.Core.UI;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;

namespace OBVATO.Business.UI
{
    /// <summary>
    /// This control provides a generic UI to look up, define, and edit any business object
    /// like clients, matters, parties, courts, etc.
    /// </summary>
    /// <remarks>
    /// The user can enter a value in text box or ListButton.
    /// BusinessObjectId property is set when the ListButton is clicked, when the text box has lost focus,
    /// or when SetSelectedBusinessObjectId() methods are directly called.
    /// Update the text box content with SearchText value if BusinessObjectId changes.
    /// The user can edit existing business object by clicking the button on right of the list button.
    /// </remarks>
    [TemplatePart(Name = "PART_SearchTxt", Type = typeof(JCWatermarkTextBox))]
    [TemplatePart(Name = "PART_ListBtn", Type = typeof(Button))]
    [TemplatePart(Name = "PART_EditBtn", Type = typeof(Button))]
    public abstract class JCBusinessObjectSelectionControl : JCBUIControl
    {
        /// <summary>
        /// True once the box text has changed since the last sync with SearchText or the last
        /// lookup. Each sync clears it, and a lost focus triggers a lookup only while it is set.
        /// </summary>
        protected bool m_IsDirty;
        protected JCWatermarkTextBox m_SearchTxt;
        protected Button m_ListBtn;
        protected Button m_EditBtn;

        public JCBusinessObjectSelectionControl()
        {
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // A template can be applied more than once, so handlers are removed from the old parts
            // first; otherwise each reapply would add another subscription.
            if (m_SearchTxt != null)
            {
                m_SearchTxt.LostFocus -= m_SearchTxt_LostFocus;
                m_SearchTxt.TextChanged -= m_SearchTxt_TextChanged;
            }
            if (m_ListBtn != null)
            {
                m_ListBtn.Click -= m_ListBtn_Click;
            }
            if (m_EditBtn != null)
            {
                m_EditBtn.Click -= m_EditBtn_Click;
            }

            m_SearchTxt = this.Template.FindName("PART_SearchTxt", this) as JCWatermarkTextBox;
            m_ListBtn = this.Template.FindName("PART_ListBtn", this) as Button;
            m_EditBtn = this.Template.FindName("PART_EditBtn", this) as Button;

            if (m_SearchTxt != null)
            {
                // The text is copied before TextChanged is hooked, so this initial fill does not
                // mark the control dirty.
                m_SearchTxt.Text = this.SearchText;
                m_SearchTxt.LostFocus += m_SearchTxt_LostFocus;
                m_SearchTxt.TextChanged += m_SearchTxt_TextChanged;
            }
            if (m_ListBtn != null)
            {
                m_ListBtn.Click += m_ListBtn_Click;
            }

            if (m_EditBtn != null)
            {
                m_EditBtn.Click += m_EditBtn_Click;
                // Set here as well because the id and IsEditableBusinessObject may have changed
                // before the button existed, when their callbacks could not reach it.
                m_EditBtn.IsEnabled = this.CanEditBusinessObject();
            }
        }

        protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnGotKeyboardFocus(e);

            // Focus is passed on to the next element in tab order only when the control itself,
            // not one of its parts, receives it.
            if (e.OriginalSource == this)
            {
                this.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }
        }

        public Context Context
        {
            get
            {
                return ((Context)GetValue(ContextProperty));
            }
            set
            {
                SetValue(ContextProperty, value);
            }
        }

        /// <summary>
        /// The default context is read once, when the type is initialized, and is shared by every
        /// instance that does not set Context.
        /// </summary>
        public static readonly DependencyProperty ContextProperty = DependencyProperty.Register(
            "Context", typeof(Context),
            typeof(JCBusinessObjectSelectionControl),
            new FrameworkPropertyMetadata(Singleton<Contexts>.Instance.CurrentContext));

        // The text value for displaying.
        private static void OnSearchTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            JCBusinessObjectSelectionControl control = d as JCBusinessObjectSelectionControl;

            if (control != null)
            {
                if (control.m_SearchTxt != null)
                {
                    control.m_SearchTxt.Text = control.SearchText;
                }
                // Cleared after the assignment because setting the text raises TextChanged, which
                // marks the control dirty; a programmatic refresh is not user input.
                control.m_IsDirty = false;
            }
        }

        /// <summary>
        /// One-way by default: typing in the box never writes SearchText back, and the box is only
        /// refreshed from it.
        /// </summary>
        public static readonly DependencyProperty SearchTextProperty = DependencyProperty.Register(
            "SearchText", typeof(string),
            typeof(JCBusinessObjectSelectionControl),
            new FrameworkPropertyMetadata(string.Empty,
                new PropertyChangedCallback(OnSearchTextChanged))
            {
                BindsTwoWayByDefault = false,
                DefaultUpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            });
        public string SearchText
        {
            get
            {
                return (string)GetValue(JCBusinessObjectSelectionControl.SearchTextProperty);
            }
            set
            {
                SetValue(JCBusinessObjectSelectionControl.SearchTextProperty, value);
            }
        }

        public static readonly DependencyProperty PlaceholderTextProperty = DependencyProperty.Register(
            "PlaceholderText", typeof(string),
            typeof(JCBusinessObjectSelectionControl),
            new FrameworkPropertyMetadata());
        public string PlaceholderText
        {
            get
            {
                return (string)GetValue(JCBusinessObjectSelectionControl.PlaceholderTextProperty);
            }
            set
            {
                SetValue(JCBusinessObjectSelectionControl.PlaceholderTextProperty, value);
            }
        }

        private static void OnBusinessObjectIdChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            JCBusinessObjectSelectionControl control = d as JCBusinessObjectSelectionControl;

            if (control != null)
            {
                // Asks WPF to re-evaluate SearchText's effective value; if that value changes,
                // OnSearchTextChanged copies it into the box.
                control.InvalidateProperty(JCBusinessObjectSelectionControl.SearchTextProperty);

                if (control.m_EditBtn != null)
                {
                    control.m_EditBtn.IsEnabled = control.CanEditBusinessObject();
                }
            }
        }

        /// <summary>
        /// Two-way by default so a chosen id flows back to the bound source.
        /// </summary>
        public static readonly DependencyProperty BusinessObjectIdProperty = DependencyProperty.Register(
            "BusinessObjectId", typeof(int?),
            typeof(JCBusinessObjectSelectionControl),
            new FrameworkPropertyMetadata(null)
            {
                BindsTwoWayByDefault = true,
                DefaultUpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                PropertyChangedCallback = OnBusinessObjectIdChanged
            });
        public int? BusinessObjectId
        {
            get
            {
                return (int?)GetValue(JCBusinessObjectSelectionControl.BusinessObjectIdProperty);
            }
            set
            {
                SetValue(JCBusinessObjectSelectionControl.BusinessObjectIdProperty, value);
            }
        }

        public static readonly DependencyProperty IsNullableProperty = DependencyProperty.Register(
            "IsNullable", typeof(bool),
            typeof(JCBusinessObjectSelectionControl),
            new FrameworkPropertyMetadata(false));
        public bool IsNullable
        {
            get
            {
                return (bool)GetValue(JCBusinessObjectSelectionControl.IsNullableProperty);
            }
            set
            {
                SetValue(JCBusinessObjectSelectionControl.IsNullableProperty, value);
            }
        }

        public static readonly DependencyProperty IgnoreSearchingTextProperty = DependencyProperty.Register(
            "IgnoreSearchingText", typeof(bool),
            typeof(JCBusinessObjectSelectionControl),
            new FrameworkPropertyMetadata(false));
        public bool IgnoreSearchingText
        {
            get
            {
                return (bool)GetValue(JCBusinessObjectSelectionControl.IgnoreSearchingTextProperty);
            }
            set
            {
                SetValue(JCBusinessObjectSelectionControl.IgnoreSearchingTextProperty, value);
            }
        }

        public static readonly DependencyProperty IsEditableBusinessObjectProperty = DependencyProperty.Register(
            "IsEditableBusinessObject", typeof(bool),
            typeof(JCBusinessObjectSelectionControl),
            new FrameworkPropertyMetadata(false, new PropertyChangedCallback(onIsEditableBusinessObjectChanged)));

        private static void onIsEditableBusinessObjectChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            JCBusinessObjectSelectionControl control = d as JCBusinessObjectSelectionControl;

            if (control != null)
            {
                // CanEditBusinessObject depends on this flag, so the button state is recomputed.
                if (control.m_EditBtn != null)
                {
                    control.m_EditBtn.IsEnabled = control.CanEditBusinessObject();
                }
            }
        }

        public bool IsEditableBusinessObject
        {
            get
            {
                return (bool)GetValue(JCBusinessObjectSelectionControl.IsEditableBusinessObjectProperty);
            }
            set
            {
                SetValue(JCBusinessObjectSelectionControl.IsEditableBusinessObjectProperty, value);
            }
        }

        /// <summary>
        /// fromLostFocus is true for lost focus and false for the list button, and it is also
        /// passed to GetBusinessObjectId as returnSingleResult.
        /// </summary>
        protected void SetBusinessObjectId(string searchTxt, bool fromLostFocus = true)
        {
            // Empty text on lost focus clears the selection without a lookup. For example, a
            // non-nullable control whose box is emptied and left ends with id 0 and a disabled
            // edit button. From the list button, empty text goes on to the lookup instead.
            if (string.IsNullOrEmpty(searchTxt) && fromLostFocus == true)
            {
                this.BusinessObjectId = this.IsNullable ? null : (int?)0;
                m_IsDirty = false;
                return;
            }

            // With IgnoreSearchingText set, the lookup always gets an empty string, whatever was
            // typed.
            if (this.IgnoreSearchingText == true)
            {
                searchTxt = string.Empty;
            }
            int boId;
            // If the lookup fails, the id stays unchanged, but the typed text is still replaced
            // with SearchText below.
            if (this.GetBusinessObjectId(searchTxt, out boId, fromLostFocus))
            {
                this.BusinessObjectId = boId;
            }
            
            this.InvalidateProperty(JCBusinessObjectSelectionControl.SearchTextProperty);
            // Assigned directly because InvalidateProperty raises no callback when SearchText is
            // unchanged, so the typed text would otherwise stay in the box. m_IsDirty is cleared
            // afterwards to undo the TextChanged this raises.
            m_SearchTxt.Text = this.SearchText;
            m_IsDirty = false;
        }

        // return ids for the given SearchText.
        protected abstract bool GetBusinessObjectId(string searchTxt, out int id, bool returnSingleResult);

        /// <summary>
        /// Does nothing here; the edit button calls it only when CanEditBusinessObject allows it.
        /// </summary>
        protected virtual void EditBusinessObject()
        {
        }

        protected virtual bool CanEditBusinessObject()
        {
            // A null id counts as 0, so both the flag and a real id are needed: id 42 with the
            // flag set gives true, while null or 0 gives false.
            return (this.IsEditableBusinessObject && this.BusinessObjectId.GetValueOrDefault() != 0);
        }

        private void m_SearchTxt_LostFocus(object sender, RoutedEventArgs e)
        {
            // Only text typed since the last sync is looked up, so leaving an untouched box keeps
            // the current id.
            if (m_IsDirty == true && this.IsReadOnly == false)
            {
                string searchTxt = m_SearchTxt.Text;
                this.SetBusinessObjectId(searchTxt);
            }
        }

        private void m_SearchTxt_TextChanged(object sender, TextChangedEventArgs e)
        {
            // A read-only control never becomes dirty, so its lost focus never changes the id.
            if (this.IsReadOnly == false)
            {
                m_IsDirty = true;
            }
        }

        private void m_ListBtn_Click(object sender, RoutedEventArgs e)
        {
            if (this.IsReadOnly == false)
            {
                string searchTxt = m_SearchTxt.Text;
                // Passing false makes empty text go to the lookup rather than clear the id.
                this.SetBusinessObjectId(searchTxt, false);
            }
        }

        private void m_EditBtn_Click(object sender, RoutedEventArgs e)
        {
            // The state is checked again at click time rather than relying on the button's
            // IsEnabled.
            if (this.CanEditBusinessObject())
            {
                this.EditBusinessObject();
            }
        }
    }
}
