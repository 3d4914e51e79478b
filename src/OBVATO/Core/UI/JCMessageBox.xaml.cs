/*
 * Shows a modal replacement for the standard message box. Show fills the message and optional
 * details, reveals the button set and icon asked for, finds an owner window and blocks in
 * ShowDialog. It then returns the result that a button handler stored in m_Result, or a fallback
 * if the window closed some other way. ShowLater and the out overload first reveal a checkbox and
 * read its state once Show has returned. ShowTimed sets up the same content and closes itself
 * about a second later. Independently, the buttons are enabled and focused 500 ms after the window
 * loads.
 */
using System;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.UI
{
    /// <summary>
    /// OBVATO's implementation of MessageBox
    /// </summary>
    public partial class JCMessageBox : JCBorderlessWindow
    {
        /// <summary>
        /// Written by the four click handlers and read by Show after ShowDialog returns. None means
        /// no button has set it.
        /// </summary>
        private MessageBoxResult                m_Result = MessageBoxResult.None;

        /// <summary>
        /// Ctor
        /// </summary>
        public JCMessageBox()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Show a MessageBox with 'Later' DoNoShow prompt
        /// </summary>
        /// <param name="message">Message to display</param>
        /// <param name="caption">Window caption</param>
        /// <param name="LaterMsg">Text for the DoNotShow prompt</param>
        /// <returns></returns>
        public bool ShowLater(string message, string caption, string LaterMsg )
        {
            // The checkbox is set up before calling Show because Show blocks until the dialog
            // closes. ShowLater keeps only the checkbox state and discards Show's result.
            LaterChck.Visibility = Visibility.Visible;
            LaterChck.Content = LaterMsg;
            Show(message, caption, MessageBoxButton.OK);
            // IsChecked is nullable; an indeterminate (null) checkbox counts as unchecked.
            if (LaterChck.IsChecked.HasValue)
            {
                return LaterChck.IsChecked.Value;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Show a MessageBox with 'Later' DoNoShow prompt
        /// </summary>
        /// <param name="message">Message to display</param>
        /// <param name="caption">Window caption</param>
        /// <param name="LaterMsg">Text for the DoNotShow prompt</param>
        /// <param name="button">Proper buttons</param>
        /// <param name="image">Image to show; None, Information, Warning, or Error</param>
        /// <param name="actionVerb">Action to take</param>
        /// <returns></returns>
        public MessageBoxResult Show(out bool _checked, string message, string caption, string LaterMsg, MessageBoxButton button = MessageBoxButton.OK, MessageBoxImage image=MessageBoxImage.None, MessageBoxYesNoAction actionVerb=MessageBoxYesNoAction.Continue )
        {
            // Assigned first, as C# requires for out parameters. It stays false if the checkbox
            // ends up null.
            _checked = false;
            LaterChck.Visibility = Visibility.Visible;
            LaterChck.Content = LaterMsg;
            MessageBoxResult bResult = Show(message, caption, button, image, actionVerb);
            if (LaterChck.IsChecked.HasValue)
            {
                _checked = LaterChck.IsChecked.Value;
            }
            return bResult;
        }

        /// <summary>
        /// Show a normal MessageBox
        /// </summary>
        /// <param name="message">Message to display</param>
        /// <param name="caption">Window caption</param>
        /// <param name="button">Proper buttons</param>
        /// <param name="image">Image to show; None, Information, Warning, or Error</param>
        /// <param name="actionVerb">Action to take</param>
        /// <param name="details">String array for additional details the user can expand and collapse</param>
        /// <returns></returns>
        public MessageBoxResult Show(string message, string caption, MessageBoxButton button = MessageBoxButton.OK, MessageBoxImage image = MessageBoxImage.None, MessageBoxYesNoAction actionVerb = MessageBoxYesNoAction.Continue, string[] details = null)
        {
            // Cleared so that only a button click made during this call can supply the result.
            m_Result = MessageBoxResult.None;
            MessageTxt.Inlines.Clear();
            // The message goes through FormattedTextBehavior.Traverse, and the single inline it
            // returns replaces any previous text.
            MessageTxt.Inlines.Add(FormattedTextBehavior.Traverse(message));
            // Only null hides the expander. An empty array leaves it visible with empty text.
            if( details == null )
            {
                DetailsExpander.Visibility = Visibility.Collapsed;
            }
            else
            {
                // One detail per line, for example {"a","b"} shows "a" and "b" on separate lines.
                DetailsTxt.Text = string.Join(Environment.NewLine, details);
            }
            
            Title = caption;
            // Only the buttons of the chosen set are made visible here. The default button, the
            // one Enter triggers, is OK for OK, Cancel for OKCancel and YesNoCancel, and No for
            // YesNo.
            if (button == MessageBoxButton.OK)
            {
                OkBtn.Visibility = Visibility.Visible;
                OkBtn.IsDefault = true; 
            }
            else if (button == MessageBoxButton.OKCancel)
            {
                OkBtn.Visibility = Visibility.Visible;
                CancelBtn.Visibility = Visibility.Visible;
                CancelBtn.IsDefault = true; 
            }
            else if (button == MessageBoxButton.YesNo)
            {
                // The Yes caption is the verb's description. The No caption is
                // UIStrings.ActionVerbDoNot followed by the lowercased description; a description
                // "Save" gives ActionVerbDoNot + "save".
                YesBtn.Content = actionVerb.GetEnumDescription();
                NoBtn.Content = UIStrings.ActionVerbDoNot + actionVerb.GetEnumDescription().ToString().ToLower();
                
                YesBtn.Visibility = Visibility.Visible;
                NoBtn.Visibility  = Visibility.Visible;
                NoBtn.IsDefault = true;
            }
            else if (button == MessageBoxButton.YesNoCancel)
            {   
                YesBtn.Content = actionVerb.GetEnumDescription();
                NoBtn.Content = UIStrings.ActionVerbDoNot + actionVerb.GetEnumDescription().ToString().ToLower();

                YesBtn.Visibility = Visibility.Visible;
                NoBtn.Visibility = Visibility.Visible;
                CancelBtn.Visibility = Visibility.Visible;
                CancelBtn.IsDefault = true;
            }

            
            // In the MessageBoxImage enum, Asterisk equals Information, Exclamation equals
            // Warning, and Stop and Hand both equal Error. Each value is caught by the first
            // branch with that value, so Hand shows ErrorBoxIcon. None collapses the icon.
            if (image == MessageBoxImage.Information)
            {
                MessageIcon.Style = Singleton<JCCoreResource>.Instance.Dictionary["InfoBoxIcon"] as Style;
            }
            else if (image == MessageBoxImage.Error)
            {
                MessageIcon.Style = Singleton<JCCoreResource>.Instance.Dictionary["ErrorBoxIcon"] as Style;
            }
            else if (image == MessageBoxImage.Warning)
            {
                MessageIcon.Style = Singleton<JCCoreResource>.Instance.Dictionary["WarningBoxIcon"] as Style;
            }
            else if (image == MessageBoxImage.Stop)
            {
                MessageIcon.Style = Singleton<JCCoreResource>.Instance.Dictionary["ErrorBoxIcon"] as Style;
            }
            else if (image == MessageBoxImage.Asterisk)
            {
                MessageIcon.Style = Singleton<JCCoreResource>.Instance.Dictionary["InfoBoxIcon"] as Style;
            }
            else if (image == MessageBoxImage.Question)
            {
                MessageIcon.Style = Singleton<JCCoreResource>.Instance.Dictionary["ConfirmBoxIcon"] as Style;
            }
            else if (image == MessageBoxImage.Hand)
            {
                MessageIcon.Style = Singleton<JCCoreResource>.Instance.Dictionary["WarningBoxIcon"] as Style;
            }
            else if (image == MessageBoxImage.Exclamation)
            {
                MessageIcon.Style = Singleton<JCCoreResource>.Instance.Dictionary["WarningBoxIcon"] as Style;
            }
            else
            {
                MessageIcon.Visibility = Visibility.Collapsed;
            }

            //We want this MessageBox to always be modal
            //Try to get a handle on the parent
            Owner = JCWindowHelper.GetActiveWndow();
            // Without a managed active window, the dialog is parented to the native active window
            // through WindowInteropHelper, so it still stays over that window.
            if( Owner == null )
            {
                IntPtr pParent = JCWindowHelper.GetActiveIntPtr();
                if( pParent != IntPtr.Zero)
                {
                    System.Windows.Interop.WindowInteropHelper helper = new System.Windows.Interop.WindowInteropHelper(this);
                    helper.Owner = pParent;
                }
            }
            // A native-only owner leaves Owner null, so the icon then comes from the shared
            // resource dictionary.
            if( Owner != null )
            {
                Icon = Owner.Icon;
            }
            else
            {
                Icon = Singleton<JCCoreResource>.Instance.Dictionary["IxdeVexImageSource"] as ImageSource;
            }

            // The click handlers set DialogResult to true. Any other way of closing returns false
            // or null, and then the button set's non-committing answer is used: OK, Cancel, No or
            // Cancel.
            if (ShowDialog() != true)
            {
                if (button == MessageBoxButton.OK)
                    m_Result = MessageBoxResult.OK;
                else if (button == MessageBoxButton.OKCancel)
                    m_Result = MessageBoxResult.Cancel;
                else if (button == MessageBoxButton.YesNo)
                    m_Result = MessageBoxResult.No;
                else if (button == MessageBoxButton.YesNoCancel)
                    m_Result = MessageBoxResult.Cancel;
            }
            return m_Result;
        }

        /// <summary>
        /// Repeats Show's text, details, icon and owner setup, but sets no button visibility or
        /// default and returns no result.
        /// </summary>
        public void ShowTimed(string message, string caption, MessageBoxImage image = MessageBoxImage.None, string[] details =null)
        {
            // Cleared as in Show, although nothing here reads m_Result afterwards.
            m_Result = MessageBoxResult.None;
            MessageTxt.Inlines.Clear();
            MessageTxt.Inlines.Add(FormattedTextBehavior.Traverse(message));
            // Same details rule as Show: only null collapses the expander.
            if (details == null)
            {
                DetailsExpander.Visibility = Visibility.Collapsed;
            }
            else
            {
                DetailsTxt.Text = string.Join(Environment.NewLine, details);
            }

            Title = caption;
            if (image == MessageBoxImage.Information)
            {
                MessageIcon.Style = Singleton<JCCoreResource>.Instance.Dictionary["InfoBoxIcon"] as Style;
            }
            else if (image == MessageBoxImage.Error)
            {
                MessageIcon.Style = Singleton<JCCoreResource>.Instance.Dictionary["ErrorBoxIcon"] as Style;
            }
            else if (image == MessageBoxImage.Warning)
            {
                MessageIcon.Style = Singleton<JCCoreResource>.Instance.Dictionary["WarningBoxIcon"] as Style;
            }
            else if (image == MessageBoxImage.Stop)
            {
                MessageIcon.Style = Singleton<JCCoreResource>.Instance.Dictionary["ErrorBoxIcon"] as Style;
            }
            else if (image == MessageBoxImage.Asterisk)
            {
                MessageIcon.Style = Singleton<JCCoreResource>.Instance.Dictionary["InfoBoxIcon"] as Style;
            }
            else if (image == MessageBoxImage.Question)
            {
                MessageIcon.Style = Singleton<JCCoreResource>.Instance.Dictionary["ConfirmBoxIcon"] as Style;
            }
            else if (image == MessageBoxImage.Hand)
            {
                MessageIcon.Style = Singleton<JCCoreResource>.Instance.Dictionary["WarningBoxIcon"] as Style;
            }
            else if (image == MessageBoxImage.Exclamation)
            {
                MessageIcon.Style = Singleton<JCCoreResource>.Instance.Dictionary["WarningBoxIcon"] as Style;
            }
            else
            {
                MessageIcon.Visibility = Visibility.Collapsed;
            }

            //We want this MessageBox to always be modal
            //Try to get a handle on the parent
            Owner = JCWindowHelper.GetActiveWndow();
            // Same owner fallback as Show.
            if (Owner == null)
            {
                IntPtr pParent = JCWindowHelper.GetActiveIntPtr();
                if (pParent != IntPtr.Zero)
                {
                    System.Windows.Interop.WindowInteropHelper helper = new System.Windows.Interop.WindowInteropHelper(this);
                    helper.Owner = pParent;
                }
            }
            if (Owner != null)
            {
                Icon = Owner.Icon;
            }
            else
            {
                Icon = Singleton<JCCoreResource>.Instance.Dictionary["IxdeVexImageSource"] as ImageSource;
            }

            //Use the timer
            System.Threading.Tasks.Task.Factory.Delay(1000).ContinueWith(t => Singleton<JCUIDispatcher>.Instance.Current.Invoke(() => { try { DialogResult = true; } catch { Close(); } }));
            // The delay task started just before this call completes after 1000 ms on a pool
            // thread. Its continuation hops to the UI thread through JCUIDispatcher, where setting
            // DialogResult ends this ShowDialog. If that assignment throws, it calls Close
            // instead.
            ShowDialog();
        }

        /// <summary>
        /// Ok btn clicked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OkBtn_Click(object sender, RoutedEventArgs e)
        {
            // Store the result before closing. Setting DialogResult on a modal window closes it
            // and makes ShowDialog return true, so Show keeps this value. WPF throws if the window
            // was not shown as a dialog, and the catch then closes it directly.
            m_Result = MessageBoxResult.OK;
            try { DialogResult = true; } catch { Close(); }
        }

        /// <summary>
        /// Yes btn clicked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void YesBtn_Click(object sender, RoutedEventArgs e)
        {
            // Same close path as OkBtn_Click, recording Yes.
            m_Result = MessageBoxResult.Yes;
            try { DialogResult = true; } catch { Close(); }
        }

        /// <summary>
        /// No Btn clicked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void NoBtn_Click(object sender, RoutedEventArgs e)
        {
            // Records No. The window still closes with DialogResult true, so Show does not apply
            // its fallback.
            m_Result = MessageBoxResult.No;
            try { DialogResult = true; } catch { Close(); }
        }

        /// <summary>
        /// Cancel btn clicked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            // Cancel also closes with DialogResult true, so this value stands rather than Show's
            // fallback.
            m_Result = MessageBoxResult.Cancel;
            try { DialogResult = true; } catch { Close(); }
        }

        /// <summary>
        /// Read by OnCanCloseWindow. Nothing in this class sets it to false.
        /// </summary>
        private bool m_CanCloseWindow = true;

        /// <summary>
        /// Close the window if can
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override void OnCanCloseWindow(object sender, CanExecuteRoutedEventArgs e)
        {
            // Answers the base window's can-execute query for closing. While this is true the
            // window can be closed without a button, and Show then uses its fallback result.
            e.CanExecute = m_CanCloseWindow;
        }

        /// <summary>
        /// A System.Timers.Timer raises Elapsed on a pool thread, which is why the handler goes
        /// through the Dispatcher.
        /// </summary>
        private Timer m_loadTimer = new Timer();
        private void JCBorderlessWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // AutoReset false makes the timer fire once, 500 ms after Loaded.
            m_loadTimer.AutoReset = false;
            m_loadTimer.Interval = 500;
            m_loadTimer.Elapsed += m_loadTimer_Elapsed;
            m_loadTimer.Start();
        }

        private void m_loadTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            m_loadTimer.Stop();
            // Detached after the single firing so the handler cannot run again.
            m_loadTimer.Elapsed -= m_loadTimer_Elapsed;
            // Controls may only be touched on their UI thread, so EnableButtons is queued there.
            Dispatcher.BeginInvoke(new Action(EnableButtons), new object[] { });
        }

        /// <summary>
        /// Enables all four buttons, visible or not. Focus goes to OK or Yes only when one of them
        /// is the default.
        /// </summary>
        private void EnableButtons()
        {
            OkBtn.IsEnabled = true;
            YesBtn.IsEnabled = true;
            NoBtn.IsEnabled = true;
            CancelBtn.IsEnabled = true;

            // Of the defaults Show sets, only the OK-only set makes OkBtn default. With OKCancel,
            // YesNo or YesNoCancel, focus is left where it was unless YesBtn was made default
            // elsewhere.
            if (OkBtn.IsDefault)
            {
                OkBtn.Focus();
            }
            else if (YesBtn.IsDefault)
            {
                YesBtn.Focus();
            }
        }
    }
}
