/*
 * Opens help pages either from WPF commands or from direct calls. HelpCommand is one lazily
 * created JEHelpCommand that takes the page from the command parameter and the context from the
 * Contexts singleton. HelpPageCommand instead binds a fixed page and context into a RelayCommand.
 * Both paths reach StaticExecuteHelp, which asks BTLicensing for a help URL and hands it to
 * Process.Start. Failures appear as an error box rather than an exception.
 */
using System;
using System.Windows.Input;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;
using OBVATO.Utilities.Logging;
namespace OBVATO.Licensing
{
    public static class JEHelpManager
    {
        private static ICommand m_HelpCommand = null;
        public static ICommand HelpCommand
        {
            get
            {
                if (m_HelpCommand == null)
                    m_HelpCommand = new JEHelpCommand();
                return m_HelpCommand;
            }
        }

        public static ICommand HelpPageCommand(string page, Context context = null)
        {
            return new RelayCommand(
                 (x) => StaticExecuteHelp(page, context), (x) => true);
        }

        public static void StaticExecuteHelp(string page, Context context)
        {
            string url = String.Empty;
            try
            {
                url = BTLicensing.GetHelpTokenURL(context, page, "je_help");
            }
            catch (Exception exception)
            {
                JCMsgBox.ShowError(exception.Message);
            }

            // The URL stays empty when BTLicensing throws, so nothing is launched after the error
            // box.
            if (!String.IsNullOrEmpty(url))
                System.Diagnostics.Process.Start(url);
        }

        /// <summary>
        /// Returns an empty string, after showing the error message, when BTLicensing throws.
        /// </summary>
        public static string requestHelpToken(Context context, string tokenURL)
        {
            string token = String.Empty;
            try
            {
                token = BTLicensing.GetHelpToken(context, tokenURL);
            }
            catch (Exception exception)
            {
                JCMsgBox.ShowError(exception.Message);
            }
            return token;
        }

    }

    internal class JEHelpCommand : ICommand
    {
        public bool CanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Handlers are discarded on subscription, since CanExecute always returns true and there
        /// is never a change to announce.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { }
            remove { }
        }

        public void Execute(object parameter)
        {
            string page = parameter as string;
            // A parameter that is not a string, or is an empty string, is ignored.
            if (!String.IsNullOrEmpty(page))
            {
                JEHelpManager.StaticExecuteHelp(page, OBVATO.Utilities.Singleton<Contexts>.Instance.CurrentContext);
            }
        }
    }
}
