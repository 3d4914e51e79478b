/*
 * A WPF view model behind a modal dialog that either creates a new user login or sets a new
 * password on an existing one. CreateUser and UpdateUser both open a JCLoginWindow through
 * ContainerManager.ShowModal, passing this model, and the control built in GetDefaultControl is
 * bound to it through its DataContext. The create command reads both password boxes, checks that
 * they match and pass validation, saves the login, stores it in NewLogin and closes the container
 * with true. NewLogin is the shared state: UpdateUser fills it before the dialog opens so the
 * command edits that object, and CreateUser reads it after the dialog returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using OBVATO.Utilities;
using OBVATO.Utilities.Helpers;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;

namespace OBVATO.Licensing.UI
{
    public class JCCreateLoginModel : JCCoreView
    {
        private UserLogin m_NewLogin;
        private string m_DisplayName;
        private string m_UserName;
        private ICommand m_CreateCommand;

        /// <summary>
        /// Main constructor
        /// </summary>
        public JCCreateLoginModel() :  base(null, null)
        {}

        /// <summary>
        /// Shows the dialog to create a new user
        /// </summary>
        public UserLogin CreateUser()
        {
            // Stays null unless ShowModal returns true, so a dialog closed any other way gives the
            // caller null.
            UserLogin user = null;
            JCLoginWindow win = new JCLoginWindow();
            win.SizeToContent = SizeToContent.WidthAndHeight;
            win.ResizeMode = ResizeMode.NoResize;
            win.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            if (ContainerManager.ShowModal(win, LicensingStrings.Txt_LoginCaption, this.ControlView, this))
            {
                user = this.NewLogin;
            }

            return user;
        }

        /// <summary>
        /// Updates the login password
        /// </summary>
        public bool UpdateUser(UserLogin logged)
        {
            // Setting NewLogin before showing the window sends ExecuteCreateCommand down the
            // update branch, which stamps LastPasswordChange on this object instead of building a
            // new UserLogin; a null logged throws on the next line.
            NewLogin = logged;
            UserName = logged.UserName;
            JCLoginWindow win = new JCLoginWindow();
            win.SizeToContent = SizeToContent.WidthAndHeight;
            win.ResizeMode = ResizeMode.NoResize;
            win.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            return ContainerManager.ShowModal(win, LicensingStrings.Txt_LoginCaption, this.ControlView, this);
        }

        /// <summary>
        /// Gets the created user (if any)
        /// </summary>
        public UserLogin NewLogin
        {
            get
            {
                return m_NewLogin;
            }
            set
            {
                if (m_NewLogin != value)
                {
                    m_NewLogin = value;
                    NotifyPropertyChanged("NewLogin");
                }
            }
        }
        #region Properties

        #region DisplayName


        public string DisplayName
        {
            get
            {
                return m_DisplayName;
            }
            set
            {
                if (m_DisplayName != value)
                {
                    m_DisplayName = value;
                    NotifyPropertyChanged("DisplayName");
                }
            }
        }
        #endregion

        #region UserName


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
                    NotifyPropertyChanged("UserName");
                }
            }
        }
        #endregion

        #endregion

        #region Commands

        /// <summary>
        /// Gets the create command
        /// </summary>
        public ICommand CreateCommand
        {
            get
            {
                if (m_CreateCommand == null)
                {
                    // Built once and cached; CanExecuteCreateCommand always returns true, so the
                    // button is always enabled and every check happens inside
                    // ExecuteCreateCommand.
                    m_CreateCommand = new NamedRelayCommand("Create", ExecuteCreateCommand, CanExecuteCreateCommand);
                }
                return m_CreateCommand;
            }
        }

        private void ExecuteCreateCommand(object parameter)
        {
            // Passwords are read straight from named PasswordBox controls rather than bound
            // properties; if the view is not a JCCreateLoginControl or either box is not found,
            // the command does nothing.
            JCCreateLoginControl uc = ControlView as JCCreateLoginControl;
            if (uc != null)
            {
                PasswordBox txtPwd1 = uc.FindName("txtPwd1") as PasswordBox;
                PasswordBox txtPwd2 = uc.FindName("txtPwd2") as PasswordBox;
                if (txtPwd1 != null && txtPwd2 != null)
                {
                    string pwd1 = txtPwd1.Password;
                    string pwd2 = txtPwd2.Password;
                    if (pwd1 == pwd2)
                    {
                        if(Singleton<ProductID>.Instance.ID() == ProductID.Product.Bareau)
                        {
                            // Bareau only: a password that fails the check with true but passes
                            // the check with false triggers a yes/no prompt, and any answer other
                            // than Yes aborts before saving.
                            if (!UserLogin.PasswordIsValid(pwd1, true) && UserLogin.PasswordIsValid(pwd1, false)) //fails but meets bareau criteria
                            {
                                if(System.Windows.MessageBoxResult.Yes != JCMsgBox.ShowYesNo(LicensingStrings.Txt_PwdNotConform, MessageBoxYesNoAction.YesNo, string.Empty, MessageBoxImage.Question))
                                {
                                    return;
                                }
                            }
                        }
                        
                        // The check with false is what gates saving for every product; on failure
                        // the warning text depends on whether the product is Bareau.
                        if (UserLogin.PasswordIsValid(pwd1, false))
                        {
                            UserLogin user = NewLogin;
                            // A null NewLogin means create mode: a new UserLogin is built from
                            // Context and the bound UserName; otherwise the existing login keeps
                            // its name and only its password and change time are updated.
                            if (user == null)
                            {
                                user = new UserLogin(Context);
                                user.UserName = UserName;
                            }
                            else
                            {
                                user.LastPasswordChange = DateTime.Now;
                            }
                            user.Password = pwd1;
                            Status status = user.Save();
                            // On success the saved user becomes NewLogin before the container
                            // closes with true, so CreateUser can return it; on failure the
                            // validation messages are shown one per line and the dialog stays open
                            // for another try.
                            if (status == Status.Success)
                            {
                                NewLogin = user;
                                ContainerManager.CloseContainer(true);
                            }
                            else
                            {
                                List<string> messages = user.ValidationManager.GetErrorMessages().ToList();
                                JCMsgBox.ShowWarning(string.Format(UIStrings.ErrSaveStatus, string.Join(Environment.NewLine, messages)));
                            }
                        }
                        else
                        {
                            JCMsgBox.ShowWarning(Singleton<ProductID>.Instance.ID() == ProductID.Product.Bareau ? LicensingStrings.Txt_PwdInvalidBareau : LicensingStrings.Txt_PwdInvalid);
                        }
                    }
                    else
                    {
                        JCMsgBox.ShowWarning(LicensingStrings.Txt_Pwd2NoMatch);
                    }
                }
            }
        }

        private bool CanExecuteCreateCommand(object parameter)
        {
            return true;
        }
        #endregion

        /// <summary>
        /// Gets the default control
        /// </summary>
        protected override FrameworkElement GetDefaultControl()
        {
            // Setting DataContext to this model binds the control to UserName, DisplayName and
            // CreateCommand.
            return new JCCreateLoginControl() { DataContext = this };
        }
    }
}
