/*
 * Shows modal messages to the user through JCMessageBox, and falls back to the standard WPF
 * MessageBox when that throws. Each call builds its dialog inside a delegate passed to
 * JCUIDispatcher.Instance.Current.Invoke and returns that delegate's result. The warning, error,
 * info and confirmation helpers all go through the two Show overloads with a fixed caption, button
 * set and icon, and the error helpers log the message first. The ref bool? confirmation helpers
 * let a caller keep an answer between calls, so that once the checkbox is ticked later calls are
 * answered without a dialog.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using OBVATO.Utilities.Logging;
using OBVATO.Utilities;

namespace OBVATO.Core.UI
{
    /// <summary>
    /// This class provides common OBVATO Message Box management, such as showing modal error and info messages to the user. 
    /// </summary>
    public class JCMsgBox
    {
        /// <summary>
        /// Created on the first read of Log and then shared by every call in this class.
        /// </summary>
        private static Logger m_logger;

        #region Public methods

        /// <summary>
        /// Returns the button reported by JCMessageBox. If building or showing it throws, the same
        /// message, caption, buttons and icon go to the standard WPF MessageBox instead, but that
        /// box's answer is discarded and None is returned.
        /// </summary>
        public static MessageBoxResult Show(string message, string caption = "", MessageBoxButton button = MessageBoxButton.OK, MessageBoxImage image = MessageBoxImage.Question, MessageBoxYesNoAction verb = MessageBoxYesNoAction.Continue, string[] details = null)
        {
            return JCUIDispatcher.Instance.Current.Invoke<MessageBoxResult>(
            () =>
            {
                try
                {
                    JCMessageBox mbox = new JCMessageBox();
                    return mbox.Show(message, caption, button, image, verb, details);
                }
                catch
                {
                    MessageBox.Show(message, caption, button, image);
                }
                return MessageBoxResult.None;
            });
        }

        public static MessageBoxResult Show(out bool _checked, string message, string caption = "", string CheckboxMsg = "", MessageBoxButton button = MessageBoxButton.OK, MessageBoxImage image = MessageBoxImage.Question, MessageBoxYesNoAction verb = MessageBoxYesNoAction.Continue)
        {
            // A lambda cannot capture an out parameter, so the checkbox state is gathered in this
            // local and copied to _checked only after Invoke returns.
            bool isChecked = false;
            MessageBoxResult res = JCUIDispatcher.Instance.Current.Invoke<MessageBoxResult>(
            () =>
            {
                try
                {
                    JCMessageBox mbox = new JCMessageBox();
                    return mbox.Show(out isChecked, message, caption, CheckboxMsg, button, image, verb);
                }
                catch
                {
                    // The fallback box has no checkbox, so isChecked stays false and the result is
                    // None.
                    MessageBox.Show(message, caption, button, image);
                }
                return MessageBoxResult.None;
            });
            _checked = isChecked;
            return res;
        }

        /// <summary>
        /// Returns the bool from JCMessageBox.ShowLater; in the fallback, true only when the
        /// standard box answers OK.
        /// </summary>
        public static bool ShowLater(string message, string caption, string laterMsg)
        {
            return JCUIDispatcher.Instance.Current.Invoke<bool>(
            () =>
            {
                try
                {
                    JCMessageBox mbox = new JCMessageBox();
                    return mbox.ShowLater(message, caption, laterMsg);
                }
                catch
                {
                    return MessageBox.Show(message, caption) == MessageBoxResult.OK;
                }
            });
        }

        public static MessageBoxResult ShowWarning(string message, string caption = "")
        {
            // Shows one OK button with the warning caption from UIStrings and the exclamation
            // icon.
            return Show(message, UIStrings.Warning, MessageBoxButton.OK, MessageBoxImage.Exclamation);
        }

        public static MessageBoxResult ShowWarning(out bool _checked, string message, string caption = "", string CheckboxMsg = "")
        {
            return Show(out _checked, message, UIStrings.Warning, CheckboxMsg, MessageBoxButton.OK, MessageBoxImage.Exclamation);
        }

        public static MessageBoxResult ShowError(string message, string caption = "", string[] details = null)
        {
            // Logged before the dialog opens, so the entry is written even while the modal box is
            // still waiting for the user.
            Log.Error(message);
            return Show(message, UIStrings.ErrorCaption, MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxYesNoAction.Continue, details);
        }

        public static MessageBoxResult ShowError(out bool _checked, string message, string caption = "", string CheckboxMsg = "")
        {
            Log.Error(message);
            return Show(out _checked, message, UIStrings.ErrorCaption, CheckboxMsg, MessageBoxButton.OK, MessageBoxImage.Error);
        }

        public static MessageBoxResult ShowInfo(string message, string caption = "")
        {
            return Show(message, UIStrings.MsgBoxCaptionInformation, MessageBoxButton.OK, MessageBoxImage.Information);
        }

        public static MessageBoxResult ShowInfo(out bool _checked, string message, string caption = "", string CheckboxMsg = "")
        {
            return Show(out _checked, message, UIStrings.MsgBoxCaptionInformation, CheckboxMsg, MessageBoxButton.OK, MessageBoxImage.Information);
        }

        /// <summary>
        /// Shows an information message that closes automatically after a certain timed delay.
        /// </summary>
        public static void ShowTimedInfo(string message, string caption = "", int delayMs = 1000)
        {
            // Any exception from JCMessageBox is swallowed here, so nothing appears and the caller
            // gets no signal.
            JCUIDispatcher.Instance.Current.Invoke(() => 
                {
                    try
                    {
                        JCMessageBox mbox = new JCMessageBox();
                        mbox.ShowTimed(message, UIStrings.MsgBoxCaptionInformation, MessageBoxImage.Information, null);
                    }
                    catch
                    {
                        
                    }
                    return;
                });
        }

        public static MessageBoxResult ShowYesNo(string message, MessageBoxYesNoAction verb = MessageBoxYesNoAction.Continue, string caption = "", MessageBoxImage image = MessageBoxImage.Question)
        {
            return Show(message, UIStrings.MsgBoxCaptionConfirmation, MessageBoxButton.YesNo, MessageBoxImage.Question, verb);
        }

        public static MessageBoxResult ShowYesNo(ref bool? _checked, string message, MessageBoxYesNoAction verb = MessageBoxYesNoAction.Continue, string caption = "", string CheckboxMsg = "", MessageBoxImage image = MessageBoxImage.Question)
        {
            if (String.IsNullOrEmpty(caption))
                caption = UIStrings.MsgConfirmation;

            // A non-null value is an answer kept from an earlier call: false returns No and true
            // returns Yes without showing anything.
            if (null != _checked)
            {
                if (_checked.HasValue && true != _checked)
                    return MessageBoxResult.No;
                else
                    return MessageBoxResult.Yes;
            }

            bool _chked;
            MessageBoxResult res = Show(out _chked, message, UIStrings.MsgBoxCaptionConfirmation, CheckboxMsg, MessageBoxButton.YesNo, MessageBoxImage.Question, verb);
            // Only a ticked checkbox records the answer, Yes as true and No as false. Example:
            // _checked is null, the user ticks the box and clicks No, so false is stored and the
            // next call with that variable returns No at once.
            if (_chked)
            {
                if (res == MessageBoxResult.Yes)
                    _checked = true;
                else if (res == MessageBoxResult.No)
                    _checked = false;
            }
            return res;
        }

        public static MessageBoxResult ShowYesNoCancel(string message, MessageBoxYesNoAction verb = MessageBoxYesNoAction.Continue, string caption = "", MessageBoxImage image = MessageBoxImage.Question)
        {
            return Show(message, UIStrings.MsgBoxCaptionConfirmation, MessageBoxButton.YesNoCancel, MessageBoxImage.Question, verb);
        }

        public static MessageBoxResult ShowYesNoCancel(ref bool? _checked, string message, MessageBoxYesNoAction verb = MessageBoxYesNoAction.Continue, string caption = "", string CheckboxMsg = "", MessageBoxImage image = MessageBoxImage.Question)
        {
            if (String.IsNullOrEmpty(caption))
                caption = UIStrings.MsgConfirmation;

            if (String.IsNullOrEmpty(caption))
                caption = UIStrings.MsgConfirmation;

            if (null != _checked)
            {
                if (_checked.HasValue && true != _checked)
                    return MessageBoxResult.No;
                else
                    return MessageBoxResult.Yes;
            }

            bool _chked;
            MessageBoxResult res = Show(out _chked, message, UIStrings.MsgBoxCaptionConfirmation, CheckboxMsg, MessageBoxButton.YesNoCancel, MessageBoxImage.Question, verb);
            // Records answers the same way ShowYesNo does; Cancel leaves _checked null even when
            // the box is ticked, so the next call prompts again.
            if (_chked)
            {
                if (res == MessageBoxResult.Yes)
                    _checked = true;
                else if (res == MessageBoxResult.No)
                    _checked = false;
            }
            return res;
        }

        #endregion Public methods

        #region Private methods and properties

        static Logger Log
    {
        // Fetches the logger by this class's full name on first use and caches it in m_logger for
        // later reads.
        get
        {
            if (m_logger == null)
                m_logger = Logger.GetLogger("OBVATO.Core.UI.JCMsgBox");
            return m_logger;
        }
    }

        #endregion Private methods and properties
    }
}
