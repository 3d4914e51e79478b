/*
 * Login dialog model. The constructor loads the stored username and extension from module settings
 * and checks an admin permission. LoginCommand is enabled only while not connecting and while both
 * fields are non-blank. It saves the settings and logs in on a background task, then closes the
 * container with true on success, or shows the error and leaves the dialog open on failure.
 * Showdialog returns the modal result, which CallPerson uses to decide whether to go on.
 */
using OBVATO.Core.BusinessConnect;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.UI;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using System;
using System.Security;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace OBVATO.Business.UI
{
    public class JCBusinessConnectLoginModel : OBVATO.Core.UI.JCCoreView
    {
        private string m_UserName;
        private string m_Extension;
        private bool m_IsUserAdmin;
        private bool m_IsConnecting;
        private ICommand m_LoginCommand;

        public JCBusinessConnectLoginModel(OBVATO.Core.DataObjects.Context context) : base(context)
        {
            this.Initialize();
        }



        public bool Showdialog()
        {
            var newWindow = new JCEmptyWindow()
            {

                SizeToContent = System.Windows.SizeToContent.Height,
                Width = 450,
            };

            // Fixed width of 450, with the height sized to the content.
            return this.ContainerManager.ShowModal(newWindow, BUIStrings.BusinessConnectLoginCaption, this.ControlView, this);


        }

        public string UserName
        {
            get
            {
                return m_UserName;
            }
            set
            {
                if (m_UserName != value)
                {
                    m_UserName = value;
                    NotifyPropertyChanged(nameof(this.UserName));
                }
            }
        }

        public string Extension
        {
            get
            {
                return m_Extension;
            }
            set
            {
                if (m_Extension != value)
                {
                    m_Extension = value;
                    NotifyPropertyChanged(nameof(this.Extension));
                }
            }
        }

        public bool IsUserAdmin
        {
            get
            {
                return m_IsUserAdmin;
            }
            set
            {
                if (m_IsUserAdmin != value)
                {
                    m_IsUserAdmin = value;
                    NotifyPropertyChanged(nameof(this.IsUserAdmin));
                }
            }
        }

        public bool IsConnecting
        {
            get
            {
                return m_IsConnecting;
            }
            set
            {
                if (m_IsConnecting != value)
                {
                    m_IsConnecting = value;
                    NotifyPropertyChanged(nameof(this.IsConnecting));
                }
            }
        }

        public ICommand LoginCommand
        {
            get
            {
                if (m_LoginCommand == null)
                {
                    m_LoginCommand = new RelayCommand(param => this.ExecuteLoginCommand(param), param => this.CanExecuteLoginCommand(param));
                }
                return m_LoginCommand;
            }
        }

        private void Initialize()
        {
            var bcModule = BusinessConnectModule.GetBusinessConnectModule(this.Context);

            // A setting value that is not a string becomes null here, which keeps the command
            // disabled until the user types something.
            UserName = bcModule.Settings.GetSetting("BusinessConnectUsername").Value as String;
            Extension = bcModule.Settings.GetSetting("BusinessConnectExtension").Value as String;

            // This permission decides whether the typed username is written back to settings on
            // login.
            IsUserAdmin = Singleton<PermissionManager>.Instance.HasAccess(-204, 2, this.Context);
        }

        private bool CanExecuteLoginCommand(object x)
        {
            // Re-evaluated by WPF's command manager. InvalidateRequerySuggested at the end of a
            // login forces a fresh check.
            return !this.IsConnecting && !String.IsNullOrWhiteSpace(this.UserName) && !String.IsNullOrWhiteSpace(this.Extension);
        }
        /// <summary>
        /// The command parameter is expected to be the view's PasswordBox, whose SecurePassword is
        /// read directly.
        /// </summary>
        private async void ExecuteLoginCommand(object x)
        {
            this.IsConnecting = true;

            // Field values are copied before the task starts, so the background work uses a
            // snapshot and not the bound properties.
            var username = this.UserName;
            var extension = this.Extension;
            var password = ((PasswordBox)x).SecurePassword;

            try
            {
                await Task.Factory.StartNew(() =>
                {
                        var bcModule = BusinessConnectModule.GetBusinessConnectModule(this.Context);
                        // For users without the permission, the stored username is kept and any
                        // edit to the field is not saved.
                        if (IsUserAdmin == true)
                        {
                            bcModule.Settings.GetSetting("BusinessConnectUsername").Value = username;
                        }

                        bcModule.Settings.GetSetting("BusinessConnectExtension").Value = extension;
                        bcModule.Settings.GetSetting("BusinessConnectUserPassword").Value = password.ToPlainTextString();

                        bcModule.Settings.SaveSettings();
                        // Settings are saved before Login, so the login reads the values just
                        // entered.
                        bcModule.Login(true);
                });
                // Runs after the await, back on the calling context. Reached only if saving and
                // login both succeeded.
                this.ContainerManager.CloseContainer(true);
            }
            catch (Exception ex)
            {
                this.IsConnecting = false;

                JCMsgBox.ShowError(ex.Message);
            }

            // Reset on both paths. Invalidating requery then re-enables the button through
            // CanExecuteLoginCommand.
            this.IsConnecting = false;

            CommandManager.InvalidateRequerySuggested();

        }


        protected override FrameworkElement GetDefaultControl()
        {
            System.Windows.FrameworkElement control = new JCBusinessConnectLoginControl();

            control.DataContext = this;

            return control;
        }
    }
}
