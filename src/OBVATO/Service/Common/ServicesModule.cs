/*
 * A Module that sets up Postgres-backed storage for the services and exposes two settings that are
 * saved on every change. Get hands out one instance per context from a shared cache, building and
 * initializing it on a miss, and yields null if initialization fails. Initialize logs in to
 * storage and initializes it only when the context does not already hold initialized storage. In
 * every case it finishes with base.Initialize, and the result it reports is the base IsInitialized
 * flag.
 */
using OBVATO.Core;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Logging;
using System;

namespace OBVATO.Service.Common
{
    public class ServicesModule : Module
    {
        private const string c_ModuleName = "ServicesModule";
        private const string c_SettingVersion = "1.0";
        private const string c_SettingKey = "";

        /// <summary>
        /// Passed as the expiration argument of the cache call in Get.
        /// </summary>
        private const double c_CacheExpirationTime = 120;

        Logger m_logger;

        /// <summary>
        /// Context is created only after the base constructor has run, and its Configuration is
        /// loaded from the same configFile.
        /// </summary>
        public ServicesModule(string configFile, string configKey) : base(c_ModuleName, new Version(c_SettingVersion), c_SettingKey, configFile, configKey, null)
        {
            Context = new Context();
            Context.Configuration = ApplicationConfig.CreateInstance(configFile);
        }

        public ServicesModule(Module module) : base(module, c_ModuleName, new Version(c_SettingVersion), c_SettingKey)
        {

        }

        public ServicesModule(Context context) : base(context, c_ModuleName, new Version(c_SettingVersion), c_SettingKey)
        {

        }
        public override bool Initialize()
        {
            using (var logger = Log.CreateMethodLogger(nameof(Initialize)))
            {
                if (Context.Storage == null || !Context.Storage.IsInitialized())
                {
                    // An internal user whose credentials come from the loaded configuration, with
                    // the password converted to a secure string.
                    User user = new User("", Context.Configuration.DbUserName, Context.Configuration.DbPassword.ToSecureString(), Context);
                    user.IsInternal = true;

                    string databaseName = Context.Configuration.DatabaseName;
                    Context.Storage = new PostgresDbStorage(new PostgresDb(databaseName, true), Context.Configuration.Host, Context.Configuration.Port);

                    // On a failed login, the method returns false before the schema is registered
                    // or base.Initialize is called.
                    if (!Context.Storage.Login(user, null))
                    {
                        Log.Error("Could not log into storage");
                        return false;
                    }

                    if (Context.Storage.Initialize(null, false))
                    {
                        // The schema is registered before base.Initialize runs.
                        Context.Storage.RegisterSchema(new BaseSchema_1_9());
                        base.Initialize();
                    }
                    else
                    {
                        Log.Error("Could not Initialize storage");
                    }
                }
                else if (Context.Storage != null && Context.Storage.IsInitialized())
                {
                    base.Initialize();
                }
            }

            // The result reflects the base module's state, not the return values of the storage
            // calls above.
            return IsInitialized;
        }

        public string ServicesBaseAddress
        {
            // Relies on Settings being a ServicesSettings1_0; any other type makes the cast yield
            // null.
            get { return (Settings as ServicesSettings1_0).ServicesBaseAddress; }
            // Each assignment saves the settings straight away.
            set { (Settings as ServicesSettings1_0).ServicesBaseAddress = value; Settings.SaveSettings(); }
        }

        public string ServiceJobDBName
        {
            get { return (Settings as ServicesSettings1_0).ServiceJobDBName; }
            set { (Settings as ServicesSettings1_0).ServiceJobDBName = value; Settings.SaveSettings(); }
        }

        /// <summary>
        /// A null context falls back to the current context. If that is also null, the method
        /// returns null and nothing is cached.
        /// </summary>
        public static ServicesModule Get(Context context)
        {
            if (context == null)
                context = Singleton<Contexts>.Instance.CurrentContext;

            ServicesModule module = null;

            if (context != null)
            {
               // The cache key is built from the type and the context, so each context gets its
               // own module. CreateModule runs only when no entry exists for that key.
               module = Singleton<JCCache>.Instance.AddOrGetExisting(
                    Singleton<JCCache>.Instance.ComputeKey(typeof(ServicesModule), 0, context, ""),
                    c_CacheExpirationTime,
                    () =>
                    {
                        return CreateModule(context);
                    });
            }

            return module;
        }
        private static ServicesModule CreateModule(Context context)
        {
            ServicesModule module = new ServicesModule(context);

            // If Initialize fails, null is returned, so Get returns null for that context.
            if (module == null || !module.Initialize())
                return null;

            return module;
        }
        /// <summary>
        /// The logger is created on first use and reused after that.
        /// </summary>
        Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger(c_ModuleName);
                }

                return m_logger;
            }
        }
    }
}
