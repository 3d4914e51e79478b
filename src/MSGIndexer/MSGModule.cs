/*
 * Hosts a module named MsgIndexer that keeps two integer settings, a status and an id, at
 * application scope. Callers get the instance through GetMsgIndexerModule. It looks the module up
 * in a Context under a fixed key. On a miss it builds a new module, initializes it and stores it
 * there, while a failed Initialize yields null and stores nothing. MsgIndexerSettings1_0 defines
 * both settings with their defaults, and its CanHandle accepts only the module name MsgIndexer
 * with settings version 1.0.
 */
using OBVATO.Core;
using OBVATO.Core.DataObjects;
using OBVATO.Core.SearchProvider.Filter;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Logging;
using System;
using System.Collections.Generic;

namespace MSGIndexer
{
    public class MsgIndexerModule : Module
    {
        #region Consts and fields

        public const string c_ModuleName = "MsgIndexer";

        private const string c_SettingVersion = "1.0";
        private const string c_SettingKey = "";  // default as not encrypted
        /// <summary>
        /// Key under which the instance is cached in a Context. GetMsgIndexerModule,
        /// SetMsgIndexerModule and CreateMsgIndexerModule all use it, so they share one slot per
        /// context.
        /// </summary>
        private const string c_MsgIndexerModuleInstanceName = "MsgIndexerModuleInstance";

        private Random m_Randomizer;

        private Logger m_logger = null;

        #endregion

        #region Lifetime

        /// <summary>
        /// Both constructors hand the same module name, version 1.0 and setting key to the base
        /// Module; only the owner, a parent module or a context, differs.
        /// </summary>
        public MsgIndexerModule(Module module)
            : base(module, c_ModuleName, new Version(c_SettingVersion), c_SettingKey)
        {
        }

        public MsgIndexerModule(Context context)
            : base(context, c_ModuleName, new Version(c_SettingVersion), c_SettingKey)
        {
        }

        #endregion

        #region Singleton model
        public static MsgIndexerModule GetMsgIndexerModule(Context context)
        {
            // A null context falls back to the current context; if that is also null the method
            // returns null.
            if (context == null)
                context = Singleton<Contexts>.Instance.CurrentContext;

            if (context != null)
            {
                MsgIndexerModule module = context[c_MsgIndexerModuleInstanceName] as MsgIndexerModule;
                // A miss builds the module here. When Initialize fails the result is null, and
                // because nothing was cached, the next call tries again.
                if (module == null)
                {
                    module = CreateMsgIndexerModule(context);
                }
                return module;
            }
            return null;
        }

        public static void SetMsgIndexerModule(Context context, MsgIndexerModule module)
        {
            // Replaces the cached instance directly, without calling Initialize on it.
            context[c_MsgIndexerModuleInstanceName] = module;
        }

        public static MsgIndexerModule CreateMsgIndexerModule(Context context)
        {
            MsgIndexerModule module = new MsgIndexerModule(context);
            // Only an initialized module is cached, so a module whose Initialize failed is never
            // handed out by later lookups.
            if (module.Initialize())
                context[c_MsgIndexerModuleInstanceName] = module;
            else
                module = null;
            return module;
        }

        #endregion

        #region properties

        public int Status
        {
            get
            {
                // The stored value is cast to a nullable int, and a null result is read as 0.
                return Settings.GetSetting(MsgIndexerSettings1_0.c_MsgIndexerStatus).Value.CastTo<int?>().GetValueOrDefault();
            }
            set
            {
                // Every assignment calls SaveSettings, so each change is persisted as it is made
                // rather than batched.
                Settings.GetSetting(MsgIndexerSettings1_0.c_MsgIndexerStatus).Value = value;
                Settings.SaveSettings();
            }
        }

        public int GedId
        {
            get
            {
                return Settings.GetSetting(MsgIndexerSettings1_0.c_MsgIndexerGedId).Value.CastTo<int?>().GetValueOrDefault();
            }
            set
            {
                Settings.GetSetting(MsgIndexerSettings1_0.c_MsgIndexerGedId).Value = value;
                Settings.SaveSettings();
            }
        }
        #endregion

        #region private properties

        private Random Randomizer
        {
            get
            {
                // Created on first use and then reused for the life of this module instance.
                if (m_Randomizer == null)
                {
                    m_Randomizer = new Random();
                }
                return m_Randomizer;
            }
        }

        private Logger Log
        {
            get {
                // The logger is fetched once by name and kept for later calls.
                if (m_logger == null)
                    m_logger = Logger.GetLogger("MSGIndexer.MsgIndexerModule");
                return m_logger;
            }
        }
        #endregion
    }

    #region Settings

    public class MsgIndexerSettings : Settings
    {
        public MsgIndexerSettings(Module module, Version version, string keyPassword, Context context = null)
            : base(module, version, keyPassword, context)
        {
        }

        /// <summary>
        /// Supplies no encryptor for this module's settings.
        /// </summary>
        protected override Encryptor CreateEncryptor(string keyPassword)
        {
            return null;
        }
    }

    public class MsgIndexerSettings1_0 : MsgIndexerSettings, ISettingsHandler
    {
        #region Settings

        public const string c_version = "1.0";
        public const string c_MsgIndexerStatus = "MsgIndexerStatus";
        public const string c_MsgIndexerGedId = "MsgIndexerGedId";

        #endregion

        #region Lifetime
        public MsgIndexerSettings1_0(Module module, Version version, string keyPassword, Context context = null)
            : base(module, version, keyPassword, context)
        {
            // The last argument is the default value: 0 for the status here and 9 for the id on
            // the next line.
            AddSettingDefinition(new SettingDefinition(c_MsgIndexerStatus, typeof(int), false, SettingScope.Application, 0));
            AddSettingDefinition(new SettingDefinition(c_MsgIndexerGedId, typeof(int), false, SettingScope.Application, 9));
        }
        #endregion

        #region ISettingsHandler
        public static bool CanHandle(Module module, Version settingsVersion)
        {
            bool handled = false;
            // Compares the module name and the version's string form. new Version("1.0") prints
            // "1.0" and passes, while a three-part version such as 1.0.0 prints "1.0.0" and is
            // rejected.
            if (   module.Name.Equals(MsgIndexerModule.c_ModuleName)
                && settingsVersion.ToString().Equals(c_version) )
            {
                handled = true;
            }
            return handled;
        }
        #endregion
    }
    #endregion
}
