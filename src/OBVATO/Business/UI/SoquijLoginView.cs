/*
 * Builds the SOQUIJ login dialog from JCSoquijLoginControl. It binds the user-name box, copies the
 * password on each change, loads the module's page into the browser, adds labels above the boxes
 * and adds a login button at the bottom. LoginCommand is enabled once both fields are filled. A
 * successful LogInSoquij saves the credentials and closes the container; a failed one shows an
 * error and leaves the dialog open for another try.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using OBVATO.Core.DataObjects;
using OBVATO.Core.SOQUIJ;
using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
    /// <summary>
    /// The SOQUIJ sign-in dialog, shown when the automatic login with the kept user name and
    /// password failed: the subscribers' page of the service, the user name and the password. A
    /// successful login keeps them in the user's settings and closes the dialog.
    /// </summary>
    public class SoquijLoginView : JCCoreView
    {
        private ICommand m_LoginCommand;

        public SoquijLoginView(SoquijLoginModel model, Context context) : base(context)
        {
            LoginModel = model;
            Title = JCSoquijStrings.LoginDialogTitle;
        }

        public SoquijLoginModel LoginModel { get; private set; }

        public bool ShowDialog()
        {
            JCEmptyWindow window = new JCEmptyWindow() { Width = 500, Height = 600 };
            return ContainerManager.ShowModal(window, Title, ControlView, this);
        }

        public ICommand LoginCommand
        {
            get
            {
                if (m_LoginCommand == null)
                {
                    // The user name needs a character that is not whitespace, but the password
                    // only needs to be non-empty, so a password made of spaces is accepted.
                    m_LoginCommand = new RelayCommand(x => ExecuteLogin(), x => !string.IsNullOrWhiteSpace(LoginModel.UserName) && !string.IsNullOrEmpty(LoginModel.Password));
                }
                return m_LoginCommand;
            }
        }

        private void ExecuteLogin()
        {
            if (LoginModel.LogInSoquij())
            {
                // Credentials are stored only after a successful login.
                LoginModel.SaveCredentials();
                ContainerManager.CloseContainer(true);
            }
            else
            {
                JCMsgBox.ShowError(JCSoquijStrings.LoginError);
            }
        }

        protected override FrameworkElement GetDefaultControl()
        {
            JCSoquijLoginControl control = new JCSoquijLoginControl() { DataContext = this };
            // PropertyChanged updates the model on every keystroke, so the login command's check
            // sees the text without waiting for focus loss.
            control.FirstFocus.SetBinding(TextBox.TextProperty, new Binding("LoginModel.UserName") { UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
            // WPF's PasswordBox.Password cannot be bound, so the handler copies it into the model
            // on each change.
            control.txtPwd.PasswordChanged += (sender, e) => LoginModel.Password = control.txtPwd.Password;

            SOQUIJModule module = SOQUIJModule.GetSOQUIJModule(Context);
            // With no module or a blank URL, the browser is left empty.
            string pageUrl = module != null ? module.FirstSectionURL : null;
            if (!string.IsNullOrWhiteSpace(pageUrl))
            {
                // Trimmed before the Uri is built; a malformed URL still throws UriFormatException
                // here.
                control.WebBrowser.Navigate(new Uri(pageUrl.Trim()));
            }

            // The control holds the two boxes; each gets its label above it.
            StackPanel fields = (StackPanel)control.FirstFocus.Parent;
            // The index is read just before each insert, so each label lands directly above its
            // box even after the first insert shifts the positions.
            fields.Children.Insert(fields.Children.IndexOf(control.FirstFocus), new TextBlock() { Text = JCSoquijStrings.LoginUserNameText });
            fields.Children.Insert(fields.Children.IndexOf(control.txtPwd), new TextBlock() { Text = JCSoquijStrings.LoginPasswordText });

            DockPanel panel = new DockPanel() { DataContext = this };
            Button login = new Button() { Content = JCSoquijStrings.LoginDialogButton, Command = LoginCommand, IsDefault = true, HorizontalAlignment = HorizontalAlignment.Right };
            // The button is docked and added first, so the ScrollViewer, added last, fills the
            // rest of the DockPanel.
            DockPanel.SetDock(login, Dock.Bottom);
            panel.Children.Add(login);
            panel.Children.Add(new ScrollViewer() { Content = control });
            return panel;
        }
    }
}
