/*
 * A search-and-pick control whose host supplies a search command, a list command and starting
 * search text through dependency properties. Text set on SearchTxt is copied into the
 * PART_SearchTxt box, but typing is not written back, so both commands read the box directly. Each
 * command receives a CommandParameter and runs only when set and the control is not read-only.
 */
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
    public partial class JCObjectDependancySelectionControl : JCCoreControl
    {
        public static readonly DependencyProperty SearchCommandProperty = DependencyProperty.Register("SearchCommand", typeof(ICommand), typeof(JCObjectDependancySelectionControl));
        public static readonly DependencyProperty ListCommandProperty = DependencyProperty.Register("ListCommand", typeof(ICommand), typeof(JCObjectDependancySelectionControl));
        public static readonly DependencyProperty PrefilterListProperty = DependencyProperty.Register("PrefilterList", typeof(bool), typeof(JCObjectDependancySelectionControl));
        /// <summary>
        /// Two-way binding is off by default, so host bindings only push text in; the change
        /// callback mirrors each new value into the text box.
        /// </summary>
        public static readonly DependencyProperty SearchTxtProperty = DependencyProperty.Register("SearchTxt", typeof(string), typeof(JCObjectDependancySelectionControl), new FrameworkPropertyMetadata(string.Empty, OnSearchTxtChanged) { BindsTwoWayByDefault = false, DefaultUpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });

        public JCObjectDependancySelectionControl()
        {
            InitializeComponent();

            GotKeyboardFocus += JCObjectDependancySelectionControl_GotKeyboardFocus;
        }

        private void JCObjectDependancySelectionControl_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Checking OriginalSource means focus that lands on the control itself moves on to the
            // next focusable element, while focus arriving on a child stays where it is.
            if (e.OriginalSource == this)
            {
                this.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }
        }

        public ICommand SearchCommand
        {
            get { return (ICommand)GetValue(SearchCommandProperty); }
            set { SetValue(SearchCommandProperty, value); }
        }

        public ICommand ListCommand
        {
            get { return (ICommand)GetValue(ListCommandProperty); }
            set { SetValue(ListCommandProperty, value); }
        }

        public bool PrefilterList
        {
            get { return (bool)GetValue(PrefilterListProperty); }
            set { SetValue(PrefilterListProperty, value); }
        }

        private static void OnSearchTxtChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is JCObjectDependancySelectionControl control)
            {
                control.PART_SearchTxt.Text = control.SearchTxt;
            }
        }
        public string SearchTxt
        {
            get { return (string)GetValue(SearchTxtProperty); }
            set { SetValue(SearchTxtProperty, value); }
        }


        private void PART_SearchTxt_LostFocus(object sender, RoutedEventArgs e)
        {
            if (SearchCommand != null && !IsReadOnly)
            {
                // Reads the box rather than SearchTxt, because user edits never reach the
                // dependency property.
                SearchCommand.Execute(new CommandParameter { Data = DataContext, SearchString = PART_SearchTxt.Text, Tag = Tag });
            }
        }

        private void listBtn_Click(object sender, RoutedEventArgs e)
        {
            if (ListCommand != null && !IsReadOnly)
            {
                // With PrefilterList false the command gets a null search string, so the typed
                // text is not passed along.
                ListCommand.Execute(new CommandParameter { Data = DataContext, SearchString = PrefilterList ? PART_SearchTxt.Text : null, Tag = Tag });
            }
        }

        /// <summary>
        /// Payload passed to both commands, carrying the control's DataContext, the current search
        /// text (or null) and its Tag.
        /// </summary>
        public class CommandParameter
        {
            public object Data { get; set; }
            public string SearchString { get; set; }
            public object Tag { get; set; }
        }
    }
}
