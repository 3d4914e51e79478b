/*
 * Runs a modal sign-in dialog for the RENBEDOR client. ShowDialog opens the control bound to this
 * model. The login command hands the typed user name and the PasswordBox's password to the
 * client's ValidateCredentials on a worker task. On acceptance it writes both back to the client
 * and closes the container with a true result. IsConnecting is raised for the whole check, so the
 * command can't be started twice, and ShowDialog reports success only when the credentials were
 * accepted.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
    /// <summary>
    /// Sign-in dialog of the Ontario incorporation service (RENBEDOR): the user name and password
    /// are checked by the service, and stored in the module settings once they are accepted.
    /// </summary>
    public class JCESCLoginModel : JCCoreView
    {
        private RENBEDOR.RENBEDOR m_RENBEDORClient;
        private string m_UserName;
        private bool m_IsConnecting;
        private bool m_AuthentificationSuccess;
        private ICommand m_LoginCommand;

        public JCESCLoginModel(RENBEDOR.RENBEDOR RENBEDORClient, Context context) : base(context)
        {
            // Without a supplied client, one is built from the context. The user name field then
            // starts from the user name that client already holds, so the dialog opens prefilled.
            m_RENBEDORClient = RENBEDORClient ?? new RENBEDOR.RENBEDOR(context, true);
            m_UserName = m_RENBEDORClient.Username;
        }

        /// <summary>
        /// True once the service has accepted the credentials given in the dialog.
        /// </summary>
        public bool AuthentificationSuccess
        {
            get { return m_AuthentificationSuccess; }
        }

        public string UserName
        {
            get { return m_UserName; }
            set
            {
                if (m_UserName != value)
                {
                    m_UserName = value;
                    NotifyPropertyChanged(nameof(UserName));
                }
            }
        }

        public bool IsConnecting
        {
            get { return m_IsConnecting; }
            set
            {
                if (m_IsConnecting != value)
                {
                    m_IsConnecting = value;
                    NotifyPropertyChanged(nameof(IsConnecting));
                }
            }
        }

        public ICommand LoginCommand
        {
            get
            {
                // Created once and reused. It can run only while no check is in progress and the
                // user name isn't blank.
                if (m_LoginCommand == null)
                    m_LoginCommand = new RelayCommand(x => ExecuteLoginCommand(x), x => !IsConnecting && !string.IsNullOrWhiteSpace(UserName));
                return m_LoginCommand;
            }
        }

        public bool ShowDialog()
        {
            var window = new JCEmptyWindow()
            {
                SizeToContent = SizeToContent.Height,
                Width = 450,
            };
            // Both the modal result and the accepted flag must be true, so a dialog closed without
            // a successful login returns false.
            return ContainerManager.ShowModal(window, BUIStrings.WebLoginTitle, ControlView, this) && m_AuthentificationSuccess;
        }

        /// <summary>
        /// The command parameter is the PasswordBox of the dialog.
        /// </summary>
        private async void ExecuteLoginCommand(object parameter)
        {
            // Both values are read before the worker task starts, so the task never touches bound
            // properties. A parameter that isn't a PasswordBox gives a null password.
            string userName = UserName;
            string password = (parameter as PasswordBox)?.Password;
            IsConnecting = true;
            // ValidateCredentials runs on a pool thread. The await resumes on the calling
            // dispatcher's context, so the property changes and message boxes below run on the UI
            // thread.
            bool valid = await Task.Factory.StartNew(() => m_RENBEDORClient.ValidateCredentials(userName, password));
            IsConnecting = false;
            // WPF re-queries CanExecute only on certain input events, so this forces the login
            // button to re-enable now that IsConnecting is false.
            CommandManager.InvalidateRequerySuggested();

            if (valid)
            {
                m_AuthentificationSuccess = true;
                // Only credentials the service accepted are stored on the client, and only after
                // that the dialog closes.
                m_RENBEDORClient.Username = userName;
                m_RENBEDORClient.Password = password;
                ContainerManager.CloseContainer(true);
            }
            else
            {
                JCMsgBox.ShowError(ESCCRACUIStrings.ErrorServiceUnauthorized);
            }
        }

        protected override FrameworkElement GetDefaultControl()
        {
            return new JCESCLoginControl() { DataContext = this };
        }
    }
}
