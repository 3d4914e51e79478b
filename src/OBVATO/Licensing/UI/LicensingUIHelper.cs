/*
 * Static entry points that tie the licensing dialogs into the application: login, database switch,
 * password changes, the what's-new dialog, license warnings and update launch. Each method builds
 * the right model or dialog, shows it, and reports a token or a boolean. Several also keep side
 * effects: the current context, the version recorded through FenmeRoRegistry, or the module
 * settings.
 */
namespace OBVATO.Licensing.UI
{
  using OBVATO.Core;
  using OBVATO.Core.DataObjects;
  using OBVATO.Core.UI;
  using OBVATO.Core.Utils;
  using OBVATO.Utilities;
  using OBVATO.Utilities.Helpers;
  using System;
  using System.Diagnostics;
  using System.Windows;

  
  public static class LicensingUIHelper
  {
    public static string Login(string instance = null, bool canChangeInstance = false, object icon = null)
    {
      JCCoreLoginModel loginmodel = new JCCoreLoginModel(true, true);
      UserLogin user;
      if (!String.IsNullOrEmpty(instance))
      {
        Version dbVersion = JCVersionHelper.GetInstanceVersion(instance);
        // A version that cannot be read does not block the login; only a known older one does,
        // such as 8.x.
        if (dbVersion != null && dbVersion < new Version(9, 0, 0, 0))
        {
          JCMsgBox.ShowError(LicensingStrings.Err_ChangeToOldDb);
          return String.Empty;
        }
      }
      user = loginmodel.GetUser(instance, canChangeInstance, icon);
      if (user != null)
      {
        Singleton<Contexts>.Instance.CurrentContext = user.Context;
        if (String.IsNullOrEmpty(instance))
        {
          // When no instance was given, it is derived from the logged-in configuration so the
          // version can be recorded under it.
          instance = JCPathHelper.GetInstanceFromConfig(user.Context.Configuration.FileName);
        }
        Version dbcVersion = JCVersionHelper.GetDatabaseVersion(user.Context);
        if (dbcVersion != null)
        {
          FenmeRoRegistry.SetLastVersion(dbcVersion, instance);
        }
        else
        {
          Version lastVersion = FenmeRoRegistry.GetLastVersion(instance, Singleton<ProductID>.Instance.RegistryKey());
          CoreModule coreModule = CoreModule.GetCoreModule(user.Context);
          if (coreModule != null)
            coreModule.SetAppVersion(lastVersion);
        }
        return loginmodel.Token;
      }
      return "";
    }

    public static bool ChangeDatabase()
    {
      bool bReturn = false;
      // The constructor already queried the server, so IsEmpty is known before any window is
      // built.
      JCChangeDbModel dbModel = new JCChangeDbModel();
      if (dbModel.IsEmpty)
      {
        JCMsgBox.ShowInfo(LicensingStrings.Txt_ChangeDBEmpty);
      }
      else
      {
        JCDialog dlg = new JCDialog();
        dlg.Height = 400;
        dlg.Width = 450;
        dlg.ResizeMode = ResizeMode.NoResize;
        dlg.WindowStartupLocation = WindowStartupLocation.CenterScreen;
        // True only when the model closed the container with success after a switch.
        bReturn = dbModel.ContainerManager.ShowModal(dlg, LicensingStrings.Ctrl_ChangeDBTitle, dbModel.ControlView, dbModel);
      }
      return bReturn; 
    }

    /// <summary>
    /// Change password for current user
    /// </summary>
    /// <returns>true if password changed</returns>
    public static bool ChangeMyPassword()
    {
      // Only a positive login id is loaded; zero or a negative id gives false without a dialog.
      int currentLoginId = Singleton<Contexts>.Instance.CurrentContext.CurrentLoginId;
      if (currentLoginId > 0)
      {
        UserLogin login = new UserLogin(currentLoginId);
        if (login.Load() == Status.Ok)
        {
          JCChangePasswordModel model = new JCChangePasswordModel(login);
          return model.ChangePassword();
        }
      }
      return false;
    }

    public static bool ChangeUserPassword(string userCode)
    { 
      // The current user goes through the change-password dialog; any other user goes through
      // JCCreateLoginModel.
      if (userCode == Singleton<Contexts>.Instance.CurrentContext.CurrentUserCode)
        return ChangeMyPassword();

      UserLogin login = BTLicensing.GetLogin(userCode);
      if (login == null)
      {
        // try to create
        string err = BTLicensing.UpdateUser(userCode, true, userCode);
        // A non-empty return from UpdateUser is an error message. Otherwise the newly created
        // login is read again.
        if (!String.IsNullOrEmpty(err))
          JCMsgBox.ShowError(err);
        else
          login = BTLicensing.GetLogin(userCode);
      }
      if (login != null)
      {
        JCCreateLoginModel model = new JCCreateLoginModel();
        return model.UpdateUser(login);
      }
      return false;
    }

    public static void ShowWhatsNew(Context context)
    {
      LicensingModule module = LicensingModule.GetLicensingModule(context);
      if (module == null)
      {
        // Fires only in debug builds; otherwise the call does nothing.
        Debug.Assert(module != null, "Must be called after the login succeed only");
      }
      else
      {
        JCWhatsNewModel model = new JCWhatsNewModel(context);
        // An empty Version means there is nothing to show, and settings are left untouched.
        if (!String.IsNullOrEmpty(model.Version))
        {
          model.DoNotShowAnymore = false;
          model.ShowDialog();
          // Saved only after the dialog closes, recording the user's choice and the version that
          // was shown.
          module.Settings.GetSetting("LICWhatsNewChecked").Value = model.DoNotShowAnymore;
          module.Settings.GetSetting("LICWhatsNewVersion").Value = model.Version;
          module.Settings.SaveSettings();
        }
      }
    }

    /// <summary>
    /// Returns true when no license warning applies. Otherwise it shows the first error and returns
    /// false, with a later option when laterTxt is given. Choosing later passes next to
    /// SetNextLicenseWarning.
    /// </summary>
    public static bool ShowLicensingWarnings(this LicensingModule module)
    {
      string laterTxt;
      int? next;
      LicensingResult result = module.GetLicenseWarning(out laterTxt, out next);
      if (!result.Successful)
      {
        var errors = result.GetErrors();
        if (errors != null && errors.Count > 0)
        {
          bool later = false;
          if (!String.IsNullOrEmpty(laterTxt))
            later = JCMsgBox.ShowLater(errors[0].Item1, errors[0].Item2, laterTxt);
          else
            JCMsgBox.ShowWarning(errors[0].Item1);
          if (later)
          {
            module.SetNextLicenseWarning(next);
          }
        }
        return false;
      }
      return true;
    }

    /// <summary>
    /// Launch Update process
    /// </summary>
    public static bool LaunchUpdate(this LicensingModule module, String config, String updateUrl, Window parentWindow = null)
    {
      // With an update URL, the user may decline, and the file is downloaded only when
      // NeedsToDownloadUpdate says so; metadata is written after a successful download. Without a
      // URL, the update is presented as mandatory but can still be declined.
      string fileName = JCPathHelper.GetMajPathFromContext(module.Context);
      string instance = JCPathHelper.GetInstanceFromConfig(config);
      if (!String.IsNullOrEmpty(updateUrl))
      {
        if (JCMsgBox.ShowYesNo(String.Format(LicensingStrings.Txt_AskForUpdate, Singleton<ProductID>.Instance.Name())) == System.Windows.MessageBoxResult.No)
        {
          return false;
        }
        if (module.NeedsToDownloadUpdate(updateUrl, fileName))
        {
          if (!DownloadUpdate(updateUrl, fileName, parentWindow))
          {
            return false;
          }
          module.CreateUpdateMetadata(updateUrl, fileName);
        }
      }
      else
      {
        if (JCMsgBox.ShowYesNo(String.Format(LicensingStrings.Txt_UpdateMandatory, Singleton<ProductID>.Instance.Name())) == System.Windows.MessageBoxResult.No)
        {
          return false;
        }
      }
      if (!System.IO.File.Exists(fileName))
      {
        JCMsgBox.ShowError(String.Format(LicensingStrings.Txt_FileNotFound, fileName));
        return true;
      }
      // Wraps the running executable's path and its instance argument in one pair of quotes, e.g.
      // "C:\App\app.exe /instance=X", passed to the updater as APPCMD.
      string cmd = "\"" + Process.GetCurrentProcess().MainModule.FileName + " /instance=" + instance + "\"";
      ProcessHelper.LaunchProcess(fileName, false, "/INSTANCE=" + instance + " /APPCMD=" + cmd);
      return true;
    }

    /// <summary>
    /// Download update
    /// </summary>
    /// <returns>true if download OK</returns>
    private static bool DownloadUpdate(String updateUrl, String fileName, Window parentWindow = null)
    {
      // Returns false on failure, showing LastError's message only when one is set.
      JCDownloadManager dlgItem = new JCDownloadManager(parentWindow);
      if (!dlgItem.Download(updateUrl, fileName))
      {
        if (dlgItem.LastError != null)
        {
          JCMsgBox.ShowError(String.Format(LicensingStrings.Err_DownloadError, dlgItem.LastError.Message));
        }
        return false;
      }
      return true;
    }
  }
}
