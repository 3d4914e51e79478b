/*
 * Lets the user switch from the open database to the configured main one, to a historised database
 * whose name starts with the configured name, or to any other database on the server. The
 * constructor lists the server's databases through BuildOthers, sorts them into OldDbs and
 * OtherDbs, and picks which option starts enabled and checked. The Checked and Current properties
 * clear each other so that only one list selection stays live. ChangeDbCommand checks the target
 * version, then either logs in to get a new session token, which closes the dialog with success,
 * or starts a separate read-only process for an archived database.
 */
namespace OBVATO.Licensing.UI
{
  using OBVATO.Core;
  using OBVATO.Core.DataObjects;
  using OBVATO.Core.Storage;
  using OBVATO.Core.UI;
  using OBVATO.Core.Utils;
  using OBVATO.Utilities;
  using OBVATO.Utilities.Helpers;
  using System;
  using System.Collections.Generic;
  using System.Collections.ObjectModel;
  using System.Data.Common;
  using System.Diagnostics;
  using System.IO;
  using System.Linq;
  using System.Threading.Tasks;
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Input;

  public class JCChangeDbModel : JCCoreView
  {
    private bool m_IsAllowedOldYear;
    private bool m_IsCheckedOlds;
    private ObservableCollection<String> m_OldDbs;
    private String m_CurrentOld;

    private bool m_IsAllowedMainYear;
    private bool m_IsCheckedMainYear;

    private bool m_IsAllowedOthers;
    private bool m_IsCheckedOthers;
    private ObservableCollection<String> m_OtherDbs;
    private String m_CurrentOther;

    /// <summary>
    /// Set only after a successful login or session save; ExecuteChangeDbCommand closes the dialog
    /// with a true result only when this is non-empty.
    /// </summary>
    private String m_NewSessionToken;
    public JCChangeDbModel(Context context = null)
      : base(context, null)
    {
      // Records whether an option has already been checked, so the first available option in the
      // order main, old, others becomes the default.
      bool item = false;
      IsAllowedMainYear = true;
      IsAllowedOldYear = false;
      IsAllowedOthers = false;

      string dbCurrent = Context.Storage.DbDescriptor.Name;
      ConfigDB = Context.Configuration.DatabaseName;
      // Must run before the Count checks below, because it fills both OldDbs and OtherDbs.
      BuildOthers();
      // When the open database already is the configured one, the main option is disabled.
      // Otherwise it is checked by default: on a historised database the user is first offered a
      // return to the main one.
      if (dbCurrent == ConfigDB)
      {
        IsAllowedMainYear = false;
      }
      else
      {
        IsCheckedMainYear = true;
        item = true;
      }
      if (OldDbs.Count > 0)
      {
        IsAllowedOldYear = true;
        if (!item)
        {
          IsCheckedOlds = true;
          item = true;
        }
      }
      if (OtherDbs.Count > 0)
      {
        IsAllowedOthers = true;
        if (!item)
        {
          IsCheckedOthers = true;
          item = true;
        }
      }

      // True only when the main option and both lists are all unavailable; ChangeDatabase then
      // shows an information message instead of the dialog.
      IsEmpty = !item;

    }

    /// <summary>
    /// Configured database name. It must be set before BuildOthers, which skips this name and uses
    /// it as the prefix for historised databases.
    /// </summary>
    public string ConfigDB { get; set; }
    public bool IsEmpty { get; private set; }

    #region  Properties
    /// <summary>
    /// Is Fiscal year button enabled
    /// </summary>
    public bool IsAllowedOldYear
    {
      get
      {
        return m_IsAllowedOldYear;
      }
      set
      {
        // Each setter here returns early on an unchanged value, so bindings are notified only of
        // real changes and the cross-clearing below cannot loop.
        if (m_IsAllowedOldYear == value)
          return;
        m_IsAllowedOldYear = value;
        NotifyPropertyChanged("IsAllowedOldYear");
      }
    }

    /// <summary>
    /// Is old year checked ?
    /// </summary>
    public bool IsCheckedOlds
    {
      get
      {
        return m_IsCheckedOlds;
      }
      set
      {
        if (m_IsCheckedOlds == value)
          return;
        m_IsCheckedOlds = value;
        NotifyPropertyChanged("IsCheckedOlds");
        // Checking old years clears the other-database selection.
        if (value)
          CurrentOther = null;
      }
    }

    /// <summary>
    /// Liste avec les bds historisées
    /// </summary>
    public ObservableCollection<String> OldDbs
    {
      get
      {
        // Created on first access so the list is never null; the constructor reads Count before
        // anything assigns it.
        if (m_OldDbs == null)
          m_OldDbs = new ObservableCollection<string>();
        return m_OldDbs;
      }
      set
      {
        if (m_OldDbs == value)
          return;
        m_OldDbs = value;
        NotifyPropertyChanged("OldDbs");
      }
    }

    /// <summary>
    /// Current selected old db
    /// </summary>
    public String CurrentOld
    {
      get
      {
        return m_CurrentOld;
      }
      set
      {
        if (m_CurrentOld != value)
        {
          m_CurrentOld = value;
          NotifyPropertyChanged("CurrentOld");
          // A non-empty name also checks the old-years option. Setting null, as IsCheckedMainYear
          // and IsCheckedOthers do, leaves the check state unchanged.
          if (!String.IsNullOrEmpty(value))
          {
            IsCheckedOlds = true;
          }
        }
      }
    }

    /// <summary>
    /// Is main year button enabled
    /// </summary>
    public bool IsAllowedMainYear
    {
      get
      {
        return m_IsAllowedMainYear;
      }
      set
      {
        if (m_IsAllowedMainYear == value)
          return;
        m_IsAllowedMainYear = value;
        NotifyPropertyChanged("IsAllowedMainYear");
      }
    }


    /// <summary>
    /// Is main year checked ?
    /// </summary>
    public bool IsCheckedMainYear
    {
      get
      {
        return m_IsCheckedMainYear;
      }
      set
      {
        if (m_IsCheckedMainYear == value)
          return;
        m_IsCheckedMainYear = value;
        NotifyPropertyChanged("IsCheckedMainYear");
        // Choosing the main year clears both list selections.
        if (value)
        {
          CurrentOther = null;
          CurrentOld = null;
        }
      }
    }

    /// <summary>
    /// Is others button enabled
    /// </summary>
    public bool IsAllowedOthers
    {
      get
      {
        return m_IsAllowedOthers;
      }
      set
      {
        if (m_IsAllowedOthers == value)
          return;
        m_IsAllowedOthers = value;
        NotifyPropertyChanged("IsAllowedOthers");
      }
    }

    /// <summary>
    /// Is other db checked ?
    /// </summary>
    public bool IsCheckedOthers
    {
      get
      {
        return m_IsCheckedOthers;
      }
      set
      {
        if (m_IsCheckedOthers == value)
          return;
        m_IsCheckedOthers = value;
        NotifyPropertyChanged("IsCheckedOthers");
        // Checking other databases clears the old-year selection.
        if (value)
          CurrentOld = null;
      }
    }

    /// <summary>
    /// Liste avec les autres bds
    /// </summary>
    public ObservableCollection<String> OtherDbs
    {
      get
      {
        if (m_OtherDbs == null)
          m_OtherDbs = new ObservableCollection<string>();
        return m_OtherDbs;
      }
      set
      {
        if (m_OtherDbs == value)
          return;
        m_OtherDbs = value;
        NotifyPropertyChanged("OtherDbs");
      }
    }

    /// <summary>
    /// Current selected other db
    /// </summary>
    public String CurrentOther
    {
      get
      {
        return m_CurrentOther;
      }
      set
      {
        if (m_CurrentOther != value)
        {
          m_CurrentOther = value;
          NotifyPropertyChanged("CurrentOther");
          // A non-empty name also checks the others option. Null, as set by IsCheckedOlds and
          // IsCheckedMainYear, leaves the check state unchanged.
          if (!String.IsNullOrEmpty(value))
          {
            IsCheckedOthers = true;
          }
        }
      }
    }

    /// <summary>
    /// Token enregistré par le login model
    /// </summary>
    public String NewSessionToken
    {
      get
      {
        return m_NewSessionToken;
      }
      set
      {
        if (m_NewSessionToken != value)
        {
          m_NewSessionToken = value;
          NotifyPropertyChanged("NewSessionToken");
        }
      }
    }
    #endregion  //Properties

    #region Commands

    /// <summary>
    /// ChangeDb command
    /// </summary>
    private ICommand m_ChangeDbCommand = null;
    /// <summary>
    /// Gets the ChangeDb command.
    /// </summary>
    public ICommand ChangeDbCommand
    {
      get
      {
        if (m_ChangeDbCommand == null)
        {
          // Created once on first access and then reused, so every binding sees the same command
          // instance.
          m_ChangeDbCommand = new NamedRelayCommand("ChangeDbCommand", ExecuteChangeDbCommand, CanExecuteChangeDbCommand);
        }
        return m_ChangeDbCommand;
      }
    }
    private void ExecuteChangeDbCommand(object parameter)
    {
      // With neither list checked, dbName stays null and the login runs on the main database.
      // Others take precedence if both flags are set.
      string dbName = null;
      bool bLogin = true;
      bool bOld = false;
      if (IsCheckedOthers)
        dbName = CurrentOther;
      else if (IsCheckedOlds)
      {
        dbName = CurrentOld;
        // Historised databases are not logged into here; they are opened through OpenArchive
        // instead.
        bLogin = false;
        bOld = true;
      }
      JCCoreLoginModel loginModel = new JCCoreLoginModel(true, true) { SpecifiedDatabase = dbName };

      // The instance is derived from the configuration file name and used for every check and
      // login below.
      string inst = JCPathHelper.GetInstanceFromConfig(Context.Configuration.FileName);
      UserLogin login = null;
      if (bOld)
      {
        // Both the version check and the process start must succeed before the dialog closes, with
        // a false result, because no session is created in this process.
        if (CanOpenArchive(inst, dbName) && OpenArchive(dbName))
        {
          ContainerManager.CloseContainer(false);
        }
      }
      else if (CanOpenDb(inst, dbName))
      {
        if (bLogin)
        {
          // GetUser prompts for credentials on the specified database. Its token is kept only when
          // a user is returned.
          login = loginModel.GetUser(inst, false);
          if (login != null)
          {
            NewSessionToken = loginModel.Token;
          }
        }
        else
        {
          // Builds a context on the instance's login schema and saves a session for the current
          // user code with a fresh GUID token. The token is kept only if the save returns
          // Status.Ok.
          Context context = ContextHelper.CreateContextFromInstance(inst, (string x) => new JCLoginDb(x), null, false, "CoreLoginSchema_1_1");
          context.CurrentUserCode = Context.CurrentUserCode;
          UserSession session = new UserSession(context);
          session.DbName = dbName;
          session.UserCode = Context.CurrentUserCode;
          session.UserId = 0;
          session.Token = Guid.NewGuid().ToString();
          if (session.Save() == Status.Ok)
          {
            NewSessionToken = session.Token;
          }

        }

      }
      // A non-empty token means the switch succeeded, so the dialog closes with true. On failure,
      // messages are already shown and the dialog stays open.
      if (!String.IsNullOrEmpty(NewSessionToken))
      {
        ContainerManager.CloseContainer(true);
      }

    }
    private bool CanExecuteChangeDbCommand(object parameter)
    {
      // Enabled when the main year is checked, or when a checked list has a non-empty selection.
      // Example: IsCheckedOlds true with CurrentOld null and nothing else checked gives false.
      return !((String.IsNullOrEmpty(CurrentOld) || !IsCheckedOlds) && (String.IsNullOrEmpty(CurrentOther) || !IsCheckedOthers)) || IsCheckedMainYear;
    }

    #endregion Commands

    protected override FrameworkElement GetDefaultControl()
    {

      return new JCChangeDbControl() { DataContext = this };
    }

    private void BuildOthers()
    {
      OtherDbs.Clear();
      // Runs BuildOtherExecQuery as the body of a storage transaction.
      Context.Storage.Transaction(BuildOtherExecQuery, false, false);
    }

    /// <summary>
    /// Execute le code dans une transaction
    /// </summary>
    private Status BuildOtherExecQuery()
    {
      // These names are always excluded, together with any name that starts with the prefix tested
      // below.
      string[] arrConnectionToIgnore = { "template0", "template1", "postgres", "conflitdinteret" };
      List<String> lst = new List<string>();
      Status retOk = Status.Ok;
      using (DbCommand dbCommand = Context.Storage.CreateCommand())
      {
        // Reads the PostgreSQL database catalogue, keeping only databases that accept connections.
        dbCommand.CommandText = @"select datname from pg_database where datallowconn = 'true'";
        using (DbDataReader dbReader = dbCommand.ExecuteReader())
        {
          if (dbReader.HasRows)
          {
            while (dbReader.Read())
            {
              string item = dbReader[0].ToString();
              if (!arrConnectionToIgnore.Contains(item) && !item.StartsWith("kelpay"))
                lst.Add(item);
            }
          }
        }

      }
      // trie insensible
      foreach (string item in lst.OrderBy(x => x, StringComparer.OrdinalIgnoreCase))
      {
        // Skips the configured database itself. A name starting with ConfigDB goes to OldDbs and
        // any other name to OtherDbs. Example: with ConfigDB "acme", "acme2019" is old and "beta"
        // is other, each list in case-insensitive order.
        if (item != ConfigDB)
        {
          if (item.StartsWith(ConfigDB))
          {
            OldDbs.Add(item);
          } else
          {
            OtherDbs.Add(item);
          }
        }
      }
      // Always Ok; a failing query throws rather than returning a status.
      return retOk;
    }

    /// <summary>
    /// Makes sure a Legacy folder under the instance's installation path holds the executable,
    /// extracting it from a server-side zip on first use. Then starts it read-only on the given
    /// database. Returns whether the process started. Any exception is shown and gives false, and a
    /// missing installation path gives false without a message.
    /// </summary>
    private bool OpenArchive(string db)
    {
      string subDir = "Legacy";
      // The archive name combines the product ID with a fixed suffix.
      string archiveName = Singleton<ProductID>.Instance.ID() + "803.zip";
      bool ret = false;
      string inst = JCPathHelper.GetInstanceFromConfig(Context.Configuration.FileName);
      string installPath = FenmeRoRegistry.GetInstallationPath(inst);
      if (!string.IsNullOrEmpty(installPath) && Directory.Exists(installPath))
      {
        try
        {
          installPath = Path.Combine(installPath, subDir);
          if (!Directory.Exists(installPath))
          {
            // le créer
            Directory.CreateDirectory(installPath);
          }
          string fileToExec = Path.Combine(installPath, "omnis.exe");
          // Extraction happens only when the executable is absent, so later calls reuse the
          // extracted files.
          if (!File.Exists(fileToExec))
          {
            string instPath = JCPathHelper.GetJcSrvPathFromInstance(inst, subDir);
            instPath = Path.Combine(instPath, archiveName);
            if (File.Exists(instPath))
            {
              UnzipFile(instPath, installPath);
            }
            else
            {
              // Throwing here lands in the catch below, which shows the message and returns false.
              throw new Exception(String.Format(LicensingStrings.Txt_FileNotFound, instPath));
            }
          }
          if (File.Exists(fileToExec))
          {
            // Passes the quoted configuration file and database name and requests read-only mode.
            string arguments = @"qualatro.lbs /config=""{0}"" /db=""{1}"" /mode=readonly";
            arguments = string.Format(arguments, Context.Configuration.FileName, db);
            var processStartInfo = new ProcessStartInfo(fileToExec, arguments)
            {
              RedirectStandardOutput = false,
              RedirectStandardError = false,
              RedirectStandardInput = false,
              UseShellExecute = false,
              WorkingDirectory = Path.GetDirectoryName(fileToExec)
            };

            var process = new Process { StartInfo = processStartInfo };
            // Start returns whether a new process began; this method does not wait for it to end.
            ret = process.Start();
          }
          else
          {
            throw new Exception(String.Format(LicensingStrings.Txt_FileNotFound, fileToExec));
          }
        }
        catch (Exception e)
        {
          JCMsgBox.ShowError(e.Message);
          return false;
        }
      }
      return ret;
    }

    /// <summary>
    /// Runs the extraction on a worker task and shows a modal progress window. The task's
    /// continuation closes that window, and the result is read once it returns.
    /// </summary>
    private bool UnzipFile(string zipName, string dest)
    {
      bool? result = null;
      UnzipProgressWindow wnd = new UnzipProgressWindow();
      Task task = Task.Factory.StartNew(() => result = DoUnzipFile(zipName, dest, wnd));
      if (result == null)
      {
        // The continuation switches to the window's dispatcher because WPF windows may only be
        // touched on their own thread. Setting DialogResult closes the modal window.
        task.ContinueWith(x => wnd.Dispatcher.Invoke(() => wnd.DialogResult = true));
        wnd.ShowDialog();
      }
      return result.Value;
    }

    /// <summary>
    /// Overwrites existing files silently and reports progress to the window. Returns true once
    /// ExtractAll completes.
    /// </summary>
    private bool DoUnzipFile(string zipName, string dest, UnzipProgressWindow wnd)
    {
      Ionic.Zip.ZipFile zip = new Ionic.Zip.ZipFile(zipName);
      zip.ExtractProgress += wnd.zip_ExtractProgress;
      zip.ExtractAll(dest, Ionic.Zip.ExtractExistingFileAction.OverwriteSilently);
      return true;
    }

    /// <summary>
    /// Needs a context on the target database and a version of at least 9.0.0.0. A version such as
    /// 8.5, or one that cannot be read, fails with Err_ChangeToOldDb; a null context fails with
    /// Err_LoginSchema. The error is shown here, so callers only test the result.
    /// </summary>
    private bool CanOpenDb(string instance, string db)
    {
      string msg = "";
      bool bOk = false;
      var context = ContextHelper.CreateContextFromInstance(instance, db, (string x) => new JCLoginDb(x));
      if (context != null)
      {
        var version = JCVersionHelper.GetDatabaseVersion(context);
        bOk = version != null && version >= new Version(9, 0, 0, 0);
        // The message is set even on success but is shown only when bOk is false.
        msg = LicensingStrings.Err_ChangeToOldDb;
      } else
      {
        msg = LicensingStrings.Err_LoginSchema;
      }
      if (!bOk)
      {
        JCMsgBox.ShowError(msg);
      }
      return bOk;
    }

    /// <summary>
    /// Same version rule as CanOpenDb, but a too-old or unreadable version reports
    /// Err_ChangeToUnsupportedArchiveDb.
    /// </summary>
    private bool CanOpenArchive(string instance, string db)
    {
      string msg = "";
      bool bOk = false;
      var context = ContextHelper.CreateContextFromInstance(instance, db, (string x) => new JCLoginDb(x));
      if (context != null)
      {
        var version = JCVersionHelper.GetDatabaseVersion(context);
        bOk = version != null && version >= new Version(9, 0, 0, 0);
        if (!bOk)
        {
          msg = LicensingStrings.Err_ChangeToUnsupportedArchiveDb;
        }
      }
      else
      {
        msg = LicensingStrings.Err_LoginSchema;
      }
      if (!bOk)
      {
        JCMsgBox.ShowError(msg);
      } 
      return bOk;
    }


  }
}
