/*
 * Drives a modal dialog in which a login's password is changed. ChangePassword opens the window
 * with this model as its content and context. The command reads the three password boxes by name
 * from the bound control and checks that the new password and its confirmation match. It then
 * applies the product-specific validity rules, verifies the old password when ConfirmOldPassword
 * is set, and saves the login before closing the dialog with success.
 */
namespace OBVATO.Licensing.UI
{
  using OBVATO.Core;
  using OBVATO.Core.DataObjects;
  using OBVATO.Core.UI;
  using OBVATO.Utilities;
  using OBVATO.Utilities.Helpers;
  using System;
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Input;
  using System.Windows.Media;

  public class JCChangePasswordModel : JCCoreView
  {
    private UserLogin m_CurrentLogin;
    private bool m_ConfirmOldPassword;
    public JCChangePasswordModel(UserLogin login) : base()
    {
      CurrentLogin = login;
      // Old-password verification is on by default; callers can clear it before showing the
      // dialog.
      ConfirmOldPassword = true;
    }

    /// <summary>
    /// Change password: display dialog box
    /// </summary>
    /// <returns></returns>
    public bool ChangePassword()
    {
      JCLoginWindow dlg = new JCLoginWindow();
      dlg.SizeToContent = SizeToContent.WidthAndHeight;
      dlg.ResizeMode = ResizeMode.NoResize;
      dlg.WindowStartupLocation = WindowStartupLocation.CenterScreen;
      // Looked up by key in the shared resource dictionary; the as-cast gives null if the entry is
      // not an ImageSource.
      dlg.Icon = Singleton<JCCoreResource>.Instance.Dictionary["IxdeVexImageSource"] as ImageSource;
      // True only when the command closed the container after a successful save.
      bool retVal = ContainerManager.ShowModal(dlg, LicensingStrings.Txt_ModifPwd, ControlView, this);
      return retVal;
    }
#region Properties
    public UserLogin CurrentLogin
    {
      get
      {
        return m_CurrentLogin;
      }
      set
      {
        if (m_CurrentLogin == value)
          return;
        m_CurrentLogin = value;
        NotifyPropertyChanged("CurrentLogin");
      }
    }

    /// <summary>
    /// Confirmer que le mot de passe doit correspondre ?
    /// </summary>
    public bool ConfirmOldPassword
    {
      get
      {
        return m_ConfirmOldPassword;
      }
      set
      {
        if (m_ConfirmOldPassword == value)
          return;
        m_ConfirmOldPassword = value;
        NotifyPropertyChanged("ConfirmOldPassword");

      }
    }


#endregion Properties

#region Commands
    /// <summary>
    /// ChangePassword command
    /// </summary>
    private ICommand m_ChangePasswordCommand = null;
    /// <summary>
    /// Gets the ChangePassword command.
    /// </summary>
    public ICommand ChangePasswordCommand
    {
      get
      {
        if (m_ChangePasswordCommand == null)
        {
          m_ChangePasswordCommand = new NamedRelayCommand("ChangePassword", ExecuteChangePasswordCommand, CanExecuteChangePasswordCommand);
        }
        return m_ChangePasswordCommand;
      }
    }
    private void ExecuteChangePasswordCommand(object parameter)
    {
      // Does nothing unless the view is a JCChangePasswordControl.
      JCChangePasswordControl ctrl = ControlView as JCChangePasswordControl;
      if (ctrl != null)
      {
        // As used below, txtPwd1 holds the old password, txtPwd2 the new one and txtPwd3 its
        // confirmation.
        PasswordBox txtPwd1 = ctrl.FindName("txtPwd1") as PasswordBox;
        PasswordBox txtPwd2 = ctrl.FindName("txtPwd2") as PasswordBox;
        PasswordBox txtPwd3 = ctrl.FindName("txtPwd3") as PasswordBox;
        if (txtPwd1 != null && txtPwd2 != null && txtPwd3 != null)
        {
          string pwd1 = txtPwd1.Password;
          string pwd2 = txtPwd2.Password;
          string pwd3 = txtPwd3.Password;
          if (pwd2 == pwd3)
          {
            // For the Bareau product, a password that passes the plain rule but fails the stricter
            // one (true flag) needs a Yes answer to go on. Any other answer returns without
            // change.
            if (Singleton<ProductID>.Instance.ID() == ProductID.Product.Bareau && 
              !UserLogin.PasswordIsValid(pwd2, true) && UserLogin.PasswordIsValid(pwd2, false))
            {
              if (JCMsgBox.ShowYesNo(LicensingStrings.Txt_PwdNotConform, 
                  MessageBoxYesNoAction.NoDefault, "", MessageBoxImage.Question)
                  != MessageBoxResult.Yes)
              {
                return;
              }
            }

            if (UserLogin.PasswordIsValid(pwd2))
            {
              // When the old password is required but does not match, execution falls through to
              // the Txt_LoginInvalid warning at the end.
              if (!ConfirmOldPassword || CurrentLogin.IsCurrentPassword(pwd1))
              {
                CurrentLogin.Password = pwd2;
                // The change date, expiry flag and ask counter are reset together with the new
                // password so the login is saved in a consistent state.
                CurrentLogin.LastPasswordChange = DateTime.Now;
                CurrentLogin.PwdIsExpired = false;
                CurrentLogin.PwdAskChangeCount = 0;
                Status st = CurrentLogin.Save();
                if (st == Status.Ok)
                {
                  // The dialog closes before the confirmation message. For Bareau, the message
                  // depends on whether the password also meets the stricter rule.
                  ContainerManager.CloseContainer(true);
                  if (Singleton<ProductID>.Instance.ID() == ProductID.Product.Bareau)
                  {
                    JCMsgBox.ShowWarning(UserLogin.PasswordIsValid(pwd2, true)?LicensingStrings.Txt_PwdModifiedBareau:LicensingStrings.Txt_PwdModified);
                  } else {
                    JCMsgBox.ShowWarning(LicensingStrings.Txt_PwdModified);
                  }
                }
                else
                {
                  JCMsgBox.ShowWarning(String.Format(UIStrings.ErrSaveStatus, st.ToString()));
                }
                return;
              }
            }
            else
            {
              JCMsgBox.ShowWarning(Singleton<ProductID>.Instance.ID() == ProductID.Product.Bareau ? LicensingStrings.Txt_PwdInvalidBareau : LicensingStrings.Txt_PwdInvalid);
              return;
            }
          }
          else
          {
            JCMsgBox.ShowWarning(LicensingStrings.Txt_Pwd2NoMatch);
            return;
          }
        }
        // Reached when a password box cannot be found or the old password did not match.
        JCMsgBox.ShowWarning(LicensingStrings.Txt_LoginInvalid);
      }


    }
    private bool CanExecuteChangePasswordCommand(object parameter)
    {
      // Always enabled; all validation happens when the command runs.
      return true;
    }


#endregion Commands

    protected override FrameworkElement GetDefaultControl()
    {
      return new JCChangePasswordControl() { DataContext = this };
    }


  }
}
