/*
 * Base class for a named module that, on Initialize, registers the base storage schema, finds or
 * creates the module's row to learn its Id, and optionally creates its Settings. Constructors bind
 * the module to a Context; the main one prefers the process-wide current Context from
 * Singleton<Contexts> and publishes the given one only when none is set yet. Storage work goes
 * through a lazily created DAModule over Context.Storage. Each call opens a storage reference and
 * closes it on success or on exception. A non-null SettingsVersion is what switches settings on.
 */
using System;
using System.Reflection;
using OBVATO.Utilities.Logging;
using OBVATO.Utilities;
using OBVATO.Core.Storage;
using OBVATO.Core.DataAccess;

namespace OBVATO.Core.DataObjects
{
  public abstract class Module
  {
    private Logger m_logger;
    private string m_settingsKey;
    private DAModule m_daModule;
    private Context m_context;
    private Version m_settingVersion;
    private bool m_hasSettings;
    
    
    protected Module(string name, Version settingsVersion, string settingsKey, string configurationFile, string configurationKey, Context context)
    {
      Name = name;
      SettingsVersion = settingsVersion;
      m_settingsKey = settingsKey;
      // With no context, the current one is used as is, and no configuration is loaded in this
      // branch.
      if (context == null)
      {
        Context = Singleton<Contexts>.Instance.CurrentContext;
      }
      else
      {
        // A supplied context is adopted and made current only when no current context exists;
        // otherwise it is ignored in favour of the existing one, so modules built here share the
        // current Context once one is set.
        if (Singleton<Contexts>.Instance.CurrentContext == null)
        {
          Context = context;
          Singleton<Contexts>.Instance.CurrentContext = Context;
        }
        else
        {
          Context = Singleton<Contexts>.Instance.CurrentContext;
        }
        // Configuration is loaded from configurationFile only while the context has none;
        // ImposePasswordValidation is copied only when a config was actually created.
        if (Context.Configuration == null)
        {
          var appConfig = ApplicationConfig.CreateInstance(configurationFile);
          Context.Configuration = appConfig;
          if (appConfig != null)
          {
            Context.ImposePasswordValidation = appConfig.ImposePasswordValidation;
          }
        }
      }
    }

    /// <summary>
    /// Derived modules can reuse another module's Context without touching the current-context
    /// singleton.
    /// </summary>
    protected Module(Module module, string name, Version settingsVersion, string settingsKey)
    {
      Name = name;
      SettingsVersion = settingsVersion;
      this.IsInitialized = false;
      m_settingsKey = settingsKey;
      Context = module.Context;
    }

    protected Module(Context context, string name, Version settingsVersion, string settingsKey)
    {
      Name = name;
      SettingsVersion = settingsVersion;
      this.IsInitialized = false;
      m_settingsKey = settingsKey;
      Context = context;
    }

    public DateTime? GetModifiedSettingsTime()
    {
      // DoGetModifiedSettingsTime is passed as the factory for a JCCache entry keyed on module
      // type, Id and Context; before Initialize sets Id, the key uses Id 0.
      var key = Singleton<JCCache>.Instance.ComputeKey(GetType(), Id, Context);

      return Singleton<JCCache>.Instance.AddOrGetExisting<DateTime?>(key, 1.0, false, () =>
      {
        return DoGetModifiedSettingsTime();
      });
    }

    
    public virtual bool Initialize()
    {
      using (var logger = LoggerHelper.CreateMethodLogger(Log, MethodBase.GetCurrentMethod().Name))
      {
        // Any failure returns false and leaves IsInitialized false, so a later call retries from
        // the schema step; after a success, later calls just return true.
        if (!IsInitialized)
        {
          if (Context.Storage.RegisterSchema(new BaseSchema_1_9()) != Status.Success)
          {
            logger.Error("Unable to create base Schema.");
            return false;
          }

          JCAttributeCollection attributes;
          if (!LoadModuleInfo(out attributes))
          {
            logger.Error("Unable to Load Module Info.");
            return false;
          }
          // Id is taken from the module row before Settings are created and their defaults saved.
          Id = (int)attributes[StandardAttributes.Id];

          if (m_hasSettings)
          {
            Settings = Settings.CreateInstance(this, SettingsVersion, m_settingsKey, Context);
            Settings.SaveDefaults();
          }
          IsInitialized = true;
        }
      }
      return IsInitialized;
    }


    public int Id { get; protected set; }
    public string Name { get; protected set; }
    public Settings Settings { get; protected set; }

    public Context Context
    {
      get { return m_context; }
      protected set { m_context = value; }
    }

    internal virtual DAModule DataAccessInstance
    {
      get
      {
        // Created on first use against whatever Context.Storage holds at that moment, then reused;
        // derived classes may override the property.
        if (m_daModule == null)
        {
          m_daModule = new DAModule(Context.Storage);
        }
        return m_daModule;
      }
    }


    public Version SettingsVersion
    {
      get { return m_settingVersion; }
      protected set
      {
        // m_hasSettings follows this value: null means no settings, so Initialize creates no
        // Settings and LoadModuleInfo stores no version.
        if (m_settingVersion != value)
        {
          m_settingVersion = value;
          m_hasSettings = m_settingVersion == null ? false : true;
        }
      }
    }

    protected bool IsInitialized { get; set; }

    private bool LoadModuleInfo(out JCAttributeCollection attributes)
    {
      var bDone = false;
      attributes = null;

      using (var logger = LoggerHelper.CreateMethodLogger(Log, MethodBase.GetCurrentMethod().Name))
      {
        var status = Status.Success;
        var dbRef = m_context.Storage.NewReference();

        try
        {
          dbRef.Open(false);

          // Loops until the row exists: NotFound saves a new row in a transaction; Success ends
          // the loop; AlreadyExists means another writer inserted it first, so the transaction
          // ends and Load runs again; any other status logs, ends the transaction and gives up
          // with false.
          while (!bDone)
          {
            if (DataAccessInstance.Load(Name, out attributes) == Status.NotFound)
            {
              attributes = DataAccessInstance.BuildAttributeCollection();
              attributes[ModuleAttributes.Name] = Name;

              if (m_hasSettings)
              {
                attributes[ModuleAttributes.SettingsVersion] = SettingsVersion.ToString();
              }
              dbRef.BeginTransaction();
              status = DataAccessInstance.Save(attributes, true);

              if (status == Status.Success)
              {
                bDone = true;
              }
              else if (status != Status.AlreadyExists)
              {
                logger.Error("Unable to save module info! Status: {0}", status);
                bDone = false;
                dbRef.EndTransaction(status);
                break;
              }
              dbRef.EndTransaction(status);
            }
            else
            {
              bDone = true;
            }
          }

          dbRef.Close();
        }
        catch (Exception e)
        {
          // The exception is logged instead of thrown, and the reference is closed with it; the
          // result is whatever bDone held at that point.
          status = dbRef.Close(e);
          logger.Error("an exception occurred when trying to load module info. {0}", e.Message);
        }
      }
      return bDone;
    }

    private DateTime? DoGetModifiedSettingsTime()
    {
      // Stays null when storage reports anything but Success or throws; the initial DateTime.Now
      // is always overwritten by the out parameter.
      DateTime? data = null;

      using (var logger = LoggerHelper.CreateMethodLogger(Log, MethodBase.GetCurrentMethod().Name))
      {
        var dbRef = m_context.Storage.NewReference();

        try
        {
          dbRef.Open(true);

          var time = DateTime.Now;
          if (DataAccessInstance.GetSettingsModifiedTime(Id, out time) == Status.Success)
          {
            data = time;
          }
          dbRef.Close();
        }
        catch (Exception e)
        {
          dbRef.Close(e);
          logger.Error("an exception occurred when trying to Load Setting Modified Time. {0}", e.Message);
        }
      }
      return data;
    }

    #region Logger

    private Logger Log
    {
      get
      {
        if (m_logger == null)
        {
          m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.Module");
        }
        return m_logger;
      }
    }
    #endregion
  }
}
