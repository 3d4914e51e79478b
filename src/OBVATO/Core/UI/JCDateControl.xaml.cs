/*
 * A date entry control pairs a text box with a suggestion popup and a calendar popup opened by a
 * button. Typed text is checked against OutputFormat, plus TimeFormat when AllowTime is on; text
 * that does not parse is turned into candidate dates shown in the suggestion popup. SelectedDate
 * is the two-way bound value: setting it rewrites the text, and parsing the text sets it, so the
 * TextChanged handler is detached around programmatic text writes to keep the two from feeding
 * each other. Inside a DataGrid it also stops the cell from leaving edit mode while either popup
 * is open.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Globalization;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.UI
{
    /// <summary>
    /// Interaction logic for JCDateControl.xaml
    /// </summary>
    public partial class JCDateControl : JCCoreControl
    {
        /// <summary>
        /// When true, the calendar shows time, and TimeFormat is appended to OutputFormat for both
        /// formatting and parsing.
        /// </summary>
        public static readonly DependencyProperty AllowTimeProperty =
            DependencyProperty.Register("AllowTime", typeof(bool), typeof(JCDateControl),
            new PropertyMetadata(false, new PropertyChangedCallback(AllowTimeChanged)));
        /// <summary>
        /// Each change is forwarded unchanged to the calendar's MinutesInterval.
        /// </summary>
        public static readonly DependencyProperty MinutesIntervalProperty =
            DependencyProperty.Register("MinutesInterval", typeof(int), typeof(JCDateControl), new UIPropertyMetadata(0, MinutesIntervalChanged));
        /// <summary>
        /// Appended directly after OutputFormat, so its leading space separates date from time;
        /// with the defaults the pattern is "dd-MM-yyyy HH:mm".
        /// </summary>
        public static readonly DependencyProperty TimeFormatProperty =
            DependencyProperty.Register("TimeFormat", typeof(string), typeof(JCDateControl),
            new PropertyMetadata(" HH:mm"));
        /// <summary>
        /// Registered under the name SelectedDate and bound two-way by default; its change callback
        /// rewrites the text box.
        /// </summary>
        public static readonly DependencyProperty DateProperty =
            DependencyProperty.Register("SelectedDate", typeof(DateTime?), typeof(JCDateControl),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
            new PropertyChangedCallback(DateChanged)));
        public static readonly DependencyProperty CultureInfoProperty =
            DependencyProperty.Register("CultureInfo", typeof(CultureInfo), typeof(JCDateControl),
            new PropertyMetadata(new CultureInfo("En"), new PropertyChangedCallback(CultureInfoChanged)));
        public static readonly DependencyProperty OutputFormatProperty =
            DependencyProperty.Register("OutputFormat", typeof(string), typeof(JCDateControl),
            new PropertyMetadata("dd-MM-yyyy", new PropertyChangedCallback(OutputFormatChanged)));
        /// <summary>
        /// Passed only to the CreateSuggestions extension to guide how partial input becomes
        /// candidate dates; validation and display use OutputFormat.
        /// </summary>
        public static readonly DependencyProperty InputFormatProperty =
            DependencyProperty.Register("InputFormat", typeof(string), typeof(JCDateControl),
            new PropertyMetadata("dMy", new PropertyChangedCallback(InputFormatChanged)));
        public static readonly DependencyProperty VisibleDatePickerProperty =
            DependencyProperty.Register("VisibleDatePicker", typeof(bool), typeof(JCDateControl),
            new PropertyMetadata(true, new PropertyChangedCallback(VisibleDatePickerChanged)));
        public static readonly DependencyProperty VisibleSuggestionsProperty =
            DependencyProperty.Register("VisibleSuggestions", typeof(bool), typeof(JCDateControl),
            new PropertyMetadata(true, new PropertyChangedCallback(VisibleSuggestionsChanged)));

        /// <summary>
        /// Enclosing DataGrid found on Loaded; null when the control is not hosted in a grid.
        /// </summary>
        private DataGrid datagrid;
        /// <summary>
        /// Index of the row whose edit end was cancelled because a popup was open; -1 when no row
        /// is held.
        /// </summary>
        int badRow = -1;

        /// <summary>
        /// The TextChanged handler is attached through RegisterTextChanged, the same method used to
        /// reattach it after each programmatic text write.
        /// </summary>
        public JCDateControl()
        {
            InitializeComponent();
            LostFocus += new RoutedEventHandler(control_LostFocus);
            m_DateTxt.DataContext = this;
            calendarBtn.DataContext = this;
            GotKeyboardFocus += JCDateControl_GotKeyboardFocus;
            RegisterTextChanged();
        }

        /// <summary>
        /// Acts only when the control itself, not one of its children, receives keyboard focus, and
        /// passes focus on to the next element in traversal order so the container does not keep
        /// it.
        /// </summary>
        private void JCDateControl_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (e.OriginalSource == this)
            {
                MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }
        }

        /// <summary>
        /// True while either popup is open; the DataGrid handlers use this to hold the cell in edit
        /// mode.
        /// </summary>
        public bool IsPopupOpen()
        {
            return CalPopup.IsOpen || SugPopup.IsOpen;
        }

        public void FocusTextbox()
        {
            m_DateTxt.Focus();
        }

        public void SelectAll()
        {
            m_DateTxt.SelectAll();
        }

        public bool AllowTime
        {
            get { return (bool)GetValue(AllowTimeProperty); }
            set { SetValue(AllowTimeProperty, value); }
        }

        public int MinutesInterval
        {
            get { return (int)GetValue(MinutesIntervalProperty); }
            set { SetValue(MinutesIntervalProperty, value); }
        }

        public string TimeFormat
        {
            get { return (string)GetValue(TimeFormatProperty); }
            set { SetValue(TimeFormatProperty, value); }
        }

        public DateTime? SelectedDate
        {
            get { return (DateTime?)GetValue(DateProperty); }
            set { SetValue(DateProperty, value); }
        }
        public CultureInfo CultureInfo
        {
            get { return (CultureInfo)GetValue(CultureInfoProperty); }
            set { SetValue(CultureInfoProperty, value); }
        }
        public string OutputFormat
        {
            get { return (string)GetValue(OutputFormatProperty); }
            set { SetValue(OutputFormatProperty, value); }
        }
        public string InputFormat
        {
            get { return (string)GetValue(InputFormatProperty); }
            set { SetValue(InputFormatProperty, value); }
        }
        public bool VisibleDatePicker
        {
            get { return (bool)GetValue(VisibleDatePickerProperty); }
            set { SetValue(VisibleDatePickerProperty, value); }
        }
        public bool VisibleSuggestions
        {
            get { return (bool)GetValue(VisibleSuggestionsProperty); }
            set { SetValue(VisibleSuggestionsProperty, value); }
        }

        private static void DateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            JCDateControl dateControl = (JCDateControl)d;

            // TextChanged is detached while the formatted value is written; otherwise the write
            // would run dateTxt_TextChanged and parse straight back into SelectedDate.
            if (dateControl.SelectedDate != null)
            {
                dateControl.UnregisterTextChanged();
                dateControl.m_DateTxt.Text = dateControl.SelectedDate.Value.ToString(dateControl.OutputFormat
                    + (dateControl.AllowTime ? dateControl.TimeFormat : string.Empty), dateControl.CultureInfo);
                dateControl.RegisterTextChanged();
            }
            else
            {
                // The handler stays attached here, and IsInputValid treats empty text as valid and
                // sets SelectedDate to null.
                dateControl.m_DateTxt.Text = "";
            }
        }
        private static void CultureInfoChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            JCDateControl dateControl = (JCDateControl)d;

            // Reformats the current date with the new culture; skipped only when the previous
            // value was null.
            if (e.OldValue != null)
            {
                if (dateControl.SelectedDate != null)
                {
                    dateControl.UnregisterTextChanged();
                    dateControl.m_DateTxt.Text = dateControl.SelectedDate.Value.ToString(dateControl.OutputFormat
                        + (dateControl.AllowTime ? dateControl.TimeFormat : string.Empty),
                        dateControl.CultureInfo);
                    dateControl.RegisterTextChanged();
                }
                else
                {
                    dateControl.m_DateTxt.Text = "";
                }
            }
        }
        private static void OutputFormatChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            JCDateControl dateControl = (JCDateControl)d;

            // Same reformatting as on a culture change, so the displayed text follows the new
            // pattern that IsInputValid parses against.
            if (e.OldValue != null)
            {
                if (dateControl.SelectedDate != null)
                {
                    dateControl.UnregisterTextChanged();
                    dateControl.m_DateTxt.Text = dateControl.SelectedDate.Value.ToString(dateControl.OutputFormat
                        + (dateControl.AllowTime ? dateControl.TimeFormat : string.Empty), dateControl.CultureInfo);
                    dateControl.RegisterTextChanged();
                }
                else
                {
                    dateControl.m_DateTxt.Text = "";
                }
            }
        }
        private static void InputFormatChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            JCDateControl dateControl = (JCDateControl)d;

            // InputFormat does not enter the displayed pattern, but the text is still rewritten
            // with the current output pattern.
            if (e.OldValue != null)
            {
                if (dateControl.SelectedDate != null)
                {
                    dateControl.UnregisterTextChanged();
                    dateControl.m_DateTxt.Text = dateControl.SelectedDate.Value.ToString(dateControl.OutputFormat
                        + (dateControl.AllowTime ? dateControl.TimeFormat : string.Empty), dateControl.CultureInfo);
                    dateControl.RegisterTextChanged();
                }
                else
                {
                    dateControl.m_DateTxt.Text = "";
                }
            }
        }
        private static void VisibleDatePickerChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            JCDateControl dateControl = (JCDateControl)d;

            if (dateControl.VisibleDatePicker)
            {
                dateControl.calendarBtn.Visibility = Visibility.Visible;
            }
            else
            {
                // Hiding the button also closes the calendar popup if it was open.
                dateControl.calendarBtn.Visibility = Visibility.Collapsed;
                dateControl.CalPopup.IsOpen = false;
            }
        }
        private static void VisibleSuggestionsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            JCDateControl dateControl = (JCDateControl)d;

            // Re-enabling reopens the popup only when there are suggestions to show; disabling
            // closes it at once.
            if (dateControl.VisibleSuggestions)
            {
                if (dateControl.SugCtrl.Suggestions != null && dateControl.SugCtrl.Suggestions.Count != 0)
                    dateControl.SugPopup.IsOpen = true;
            }
            else
            {
                dateControl.SugPopup.IsOpen = false;
            }
        }
        private static void AllowTimeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            JCDateControl dateControl = (JCDateControl)d;

            if (dateControl.AllowTime)
            {
                dateControl.CalCtrl.ShowTime = true;
            }
            else
            {
                dateControl.CalCtrl.ShowTime = false;
            }
        }

        private static void MinutesIntervalChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            JCDateControl dateControl = (JCDateControl)d;

            dateControl.CalCtrl.MinutesInterval = dateControl.MinutesInterval;
        }
        

        /// <summary>
        /// Finds the nearest DataGrid ancestor through the GetVisualParent extension and hooks its
        /// edit events so an edit cannot end while a popup is open.
        /// </summary>
        private void JCCoreControl_Loaded(object sender, RoutedEventArgs e)
        { 
            datagrid = this.GetVisualParent<DataGrid>();

            if(datagrid != null)
            {
                datagrid.CellEditEnding += objectsDataGrid_CellEditEnding;
                datagrid.BeginningEdit += objectsDataGrid_BeginningEdit;
            }
        }

        /// <summary>
        /// The chosen suggestion is written with TextChanged still attached, so the new text goes
        /// through IsInputValid and becomes SelectedDate.
        /// </summary>
        private void SugCtrl_SelectedSuggestionChanged(object sender, EventArgs e)
        {
            if (SugCtrl.SelectedSuggestion != null)
            { 
                SugPopup.IsOpen = false;
                m_DateTxt.Text = SugCtrl.SelectedSuggestion.ToString();
                m_DateTxt.Focus();
            }            
        }
        private void calendarBtn_Click(object sender, RoutedEventArgs e)
        {
            CalPopup.IsOpen = !CalPopup.IsOpen;

            if (CalPopup.IsOpen)
                CalCtrl.Focus();

            // Marked handled so parent elements do not also react to the click.
            e.Handled = true;
        }
        private void control_LostFocus(object sender, RoutedEventArgs e)
        {
            // LostFocus also bubbles up from inner elements, so this acts only once neither the
            // control nor the suggestion list nor the calendar holds keyboard focus or mouse
            // capture; unparsable text is then replaced by the preselected suggestion and the
            // suggestion popup is closed.
            if (!IsMouseCaptureWithin && !IsKeyboardFocusWithin &&
                !SugCtrl.IsMouseCaptureWithin && !SugCtrl.IsKeyboardFocusWithin &&
                !CalCtrl.IsMouseCaptureWithin && !CalCtrl.IsKeyboardFocusWithin)
            {
                if (!IsInputValid(m_DateTxt.Text, OutputFormat, CultureInfo))
                {
                    ApplySelectedSuggestion();
                }
                if (SugPopup.IsOpen)
                    SugPopup.IsOpen = false;
            }
        }
        private void dateTxt_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Valid or empty text is committed by IsInputValid as a side effect; anything else
            // rebuilds the suggestion list.
            if (!IsInputValid(m_DateTxt.Text, OutputFormat, CultureInfo))
            {
                SetSuggestions(m_DateTxt.Text, OutputFormat, CultureInfo, InputFormat);
            }
        }


        /// <summary>
        /// UnregisterTextChanged removes the same method, so each registration must be balanced by
        /// one removal or the handler would run more than once per change.
        /// </summary>
        private void RegisterTextChanged()
        {
            m_DateTxt.TextChanged += new TextChangedEventHandler(dateTxt_TextChanged);
        }
        private void UnregisterTextChanged()
        {
            m_DateTxt.TextChanged -= new TextChangedEventHandler(dateTxt_TextChanged);
        }

        private void dateTxt_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Down or Tab moves into the suggestion list when there are several suggestions; with
            // exactly one, it is applied directly. The event is not marked handled, so Tab still
            // moves focus afterwards.
            switch (e.Key)
            {
                case Key.Down:
                case Key.Tab:
                    if (SugCtrl.Suggestions == null) return;
                    if (SugCtrl.Suggestions.Count > 1)
                    {
                        SugCtrl.FocusSuggestions();
                    }
                    else if (SugCtrl.Suggestions.Count == 1)
                    {
                        if (!IsInputValid(m_DateTxt.Text, OutputFormat, CultureInfo))
                        {
                            ApplySelectedSuggestion();
                        }
                    }
                    break;
                // Return applies the preselected suggestion whenever any exist and the text does
                // not already parse.
                case Key.Return:
                    if (SugCtrl.Suggestions == null) return;
                    if (SugCtrl.Suggestions.Count > 0)
                    {
                        if (!IsInputValid(m_DateTxt.Text, OutputFormat, CultureInfo))
                        {
                            ApplySelectedSuggestion();
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Writes the preselected suggestion into the text without triggering TextChanged, then
        /// parses it back with the same pattern used to build the suggestions; ParseExact throws a
        /// FormatException if the text does not match that pattern.
        /// </summary>
        private void ApplySelectedSuggestion()
        {
            if (SugCtrl.Suggestions == null)
                return;
            if (SugCtrl.SelectedSuggestion == null)
                return;

            UnregisterTextChanged();
            m_DateTxt.Text = SugCtrl.SelectedSuggestion.ToString();
            RegisterTextChanged();
            SelectedDate = DateTime.ParseExact(m_DateTxt.Text, OutputFormat + (AllowTime ? TimeFormat : string.Empty), CultureInfo, DateTimeStyles.None);

            // With the suggestions cleared, a following Tab, Down or Return finds none and returns
            // at once.
            SugCtrl.Suggestions = null;
            SugCtrl.SelectedSuggestion = null;

            if (SugPopup.IsOpen)
                SugPopup.IsOpen = false;
        }

        private void SetSuggestions(string input, string dateFormat, CultureInfo cultureInfo, string inputFormat)
        {
            if (string.IsNullOrEmpty(input))
            {
                SugCtrl.Suggestions = null;
                SugPopup.IsOpen = false;
                SelectedDate = null;
                return;
            }

            var resultList = new List<string>();
            var resultValidDate = DateTime.MinValue;

            // CreateSuggestions yields candidate dates and reports one date through
            // resultValidDate, with DateTime.MinValue meaning none. Each candidate is formatted
            // with the output pattern, so ApplySelectedSuggestion can read it back with
            // ParseExact.
            foreach (var result in input.CreateSuggestions(out resultValidDate, cultureInfo, inputFormat, AllowTime))
                resultList.Add(result.ToString(dateFormat + (AllowTime ? TimeFormat : string.Empty), cultureInfo));

            SugCtrl.Suggestions = resultList;

            if (VisibleSuggestions && resultList.Count > 0)
                SugPopup.IsOpen = true;
            else
                SugPopup.IsOpen = false;

            // Preselection takes the reported date if there is one, otherwise the first candidate,
            // otherwise nothing; e.g. three candidates and no reported date preselect the first.
            if (resultValidDate != DateTime.MinValue)
                SugCtrl.SelectedSuggestion = resultValidDate.ToString(dateFormat + (AllowTime ? TimeFormat : string.Empty), cultureInfo);
            else
                if (SugCtrl.Suggestions != null && SugCtrl.Suggestions.Count > 0)
                SugCtrl.SelectedSuggestion = SugCtrl.Suggestions[0].ToString();
            else
                SugCtrl.SelectedSuggestion = null;
        }

        /// <summary>
        /// Not a pure check: a successful exact parse sets SelectedDate and clears the suggestions
        /// and popup, and empty text sets SelectedDate to null, with both counting as valid. Any
        /// other text returns false without side effects.
        /// </summary>
        private bool IsInputValid(string input, string dateFormat, CultureInfo cultureInfo)
        {
            DateTime test = DateTime.Now;
            if (DateTime.TryParseExact(input, dateFormat + (AllowTime ? TimeFormat : string.Empty), cultureInfo, DateTimeStyles.None, out test))
            {
                SelectedDate = test;
                SugCtrl.Suggestions = null;
                SugCtrl.SelectedSuggestion = null;
                if (SugPopup.IsOpen)
                    SugPopup.IsOpen = false;

                return true;
            }
            else
            {
                if (input == "")
                {
                    SelectedDate = null;
                    return true;
                }

                return false;
            }
        }

        private void objectsDataGrid_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            if (this != null)
            {
                // While a popup is open the grid is stopped from ending the edit and the row is
                // remembered; once an edit ends with both popups closed, the row is released.
                if (IsPopupOpen())
                {
                    badRow = e.Row.GetIndex();
                    e.Cancel = true;
                }
                else
                {
                    badRow = -1;
                }
            }
        }

        private void objectsDataGrid_BeginningEdit(object sender, DataGridBeginningEditEventArgs e)
        {
            // While a row is held, any new edit is cancelled and the grid selection is moved back
            // to that row, until a later edit-ending pass with closed popups resets badRow.
            if (badRow != -1)
            {
                if(datagrid != null)
                    datagrid.SelectedIndex = badRow;
                e.Cancel = true;
            }

        }

        private void CalCtrl_SelectedDateApplied(object sender, EventArgs e)
        {
            // After a calendar pick the popup closes and focus moves past the calendar button to
            // the next element.
            CalPopup.IsOpen = false;
            calendarBtn.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
        }
    }
}
