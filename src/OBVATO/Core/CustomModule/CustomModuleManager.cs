/*
 * Loads the custom modules listed in an entity's core configuration and keeps one instance for
 * each type name and storage key. Load parses the comma-separated list and filters entries by the
 * process environment set through SetEnvironment, which is WebApi by default. It creates and
 * initializes new modules through CustomModuleFactories and calls Refresh on modules it already
 * holds. A module whose Initialize returns false is dropped, so a later Load tries it again.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities.Logging;
using OBVATO.Core.Events;
using OBVATO.Core.Utils;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.CustomModule
{
    public class CustomModuleManager : Utilities.Singleton<CustomModuleManager>
    {
        #region members

        private CustomModuleEnvironment m_CurrentProcessEnvironment;
        private Logger m_logger;
        /// <summary>
        /// Keyed by "typeName_storageKey" from GetKey, so the same module type gets a separate
        /// instance for each storage key.
        /// </summary>
        private ConcurrentDictionary<string, ICustomModule> m_customModules = new ConcurrentDictionary<string, ICustomModule>();

        /// <summary>
        /// Holds the entityKey_moduleName pairs whose invalid environment text has already been
        /// logged, so each is reported once.
        /// </summary>
        private HashSet<string> m_AlreadyLogged = new HashSet<string>();

        #endregion

        #region constructor

        private CustomModuleManager()
        {
            // This is the default until SetEnvironment is called. Call SetEnvironment before Load,
            // because Load compares each entry's environment with this value.
            m_CurrentProcessEnvironment = CustomModuleEnvironment.WebApi;
        }

        #endregion

        #region public methods

        public void SetEnvironment(CustomModuleEnvironment environment)
        {
            m_CurrentProcessEnvironment = environment;
        }

        /// <summary>
        /// load registered custom modules
        /// </summary>
        public void Load(Context context, string multiEntityConfigPath = null)
        {
            string customModules = CoreModule.GetCoreModule(context).GetCustomModules();
            if (string.IsNullOrWhiteSpace(customModules))
                return;

            // This key is used only in log messages and in the factory's missing-type log key.
            string entityKey = context.GetEntityKey().Coalesce("no_entity_key");

            // Each entry is "TypeName" or "TypeName|Environment". For "A.Mod|JobProcessor, B.Mod",
            // A.Mod loads only when the process environment is JobProcessor. B.Mod has no
            // environment, so it stays All and loads in every process.
            foreach (string customModuleString in customModules.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                CustomModuleEnvironment moduleEnvironment = CustomModuleEnvironment.All;
                string[] moduleDescriptions = customModuleString.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0; i < moduleDescriptions.Length; i++)
                    moduleDescriptions[i] = moduleDescriptions[i].Trim();
                // The environment is read only when the entry has exactly two parts; with three or
                // more parts it stays All. On an unknown name, TryParseEnv leaves All in place, so
                // the module is logged as invalid and still loaded.
                if (moduleDescriptions.Length == 2
                    && !TryParseEnv(moduleDescriptions[1], out moduleEnvironment))
                {
                    LogEnvParseError(entityKey, moduleDescriptions[0], moduleDescriptions[1]);
                }

                if (moduleEnvironment == CustomModuleEnvironment.All
                    || moduleEnvironment == m_CurrentProcessEnvironment)
                {
                    // With an empty storage key, IsRegistered returns false and Register stores
                    // nothing. In that case the module is created on every Load but is never kept
                    // or initialized.
                    if (!IsRegistered(moduleDescriptions[0], context))
                    {
                        ICustomModule customModule = CustomModuleFactories.Instance.Create(moduleDescriptions[0], entityKey);
                        if (customModule != null)
                        {
                            Register(moduleDescriptions[0], customModule, context, multiEntityConfigPath);
                        }
                    }
                    else
                    {
                        Refresh(moduleDescriptions[0], context);
                    }
                }
            }
        }

        #endregion

        #region private methods

        /// <summary>
        /// For example, type "X.Mod" and storage key "S1" give "X.Mod_S1".
        /// </summary>
        private string GetKey(string typeName, string storageKey)
        {
            return string.Format("{0}_{1}", typeName, storageKey);
        }

        private bool IsRegistered(string typeName, Context context)
        {
            string storageKey = context.GetStorageKey();
            if (string.IsNullOrEmpty(storageKey))
                return false;

            string key = GetKey(typeName, storageKey);
            return m_customModules.ContainsKey(key);
        }

        private void Register(string typeName, ICustomModule module, Context context, string multiEntityConfigPath)
        {
            string storageKey = context.GetStorageKey();
            if (string.IsNullOrEmpty(storageKey))
                return;

            string key = GetKey(typeName, storageKey);
            // The entry is claimed before Initialize. If two calls race for the same key, the one
            // whose TryAdd fails returns without initializing a second instance.
            if (!m_customModules.TryAdd(key, module))
                return;

            // On failure the entry is removed, so the next Load sees the module as unregistered
            // and creates and initializes a fresh one.
            if (!module.Initialize(storageKey, multiEntityConfigPath, context))
            {
                m_customModules.TryRemove(key, out module);
                return;
            }
        }

        private bool TryParseEnv(string env, out CustomModuleEnvironment moduleEnvironment)
        {
            // A blank value counts as a successful parse that means All. An unmatched value
            // returns false but still leaves All in the out parameter, and Load relies on that to
            // load the module anyway.
            moduleEnvironment = CustomModuleEnvironment.All;
            if (string.IsNullOrWhiteSpace(env))
                return true;

            bool hasMatched = false;
            // Names match case-insensitively, so "webapi" and "WEBAPI" both give WebApi.
            if (env.Equals("WebApi", StringComparison.InvariantCultureIgnoreCase))
            {
                moduleEnvironment = CustomModuleEnvironment.WebApi;
                hasMatched = true;
            }
            else if (env.Equals("JobProcessor", StringComparison.InvariantCultureIgnoreCase))
            {
                moduleEnvironment = CustomModuleEnvironment.JobProcessor;
                hasMatched = true;
            }
            else if (env.Equals("All", StringComparison.InvariantCultureIgnoreCase))
            {
                moduleEnvironment = CustomModuleEnvironment.All;
                hasMatched = true;
            }

            return hasMatched;
        }

        private void LogEnvParseError(string entityKey, string moduleClassName, string env)
        {
            string key = entityKey + "_" + moduleClassName;
            if (!m_AlreadyLogged.Contains(key))
            {
                m_AlreadyLogged.Add(key);
                Log.Error("The environment " + env + " defined for the module "
                    + moduleClassName + " in entity key " + entityKey + " is not valid but the process will try to load it anyway.");
            }
        }

        private void Refresh(string typeName, Context context)
        {
            string storageKey = context.GetStorageKey();
            if (string.IsNullOrEmpty(storageKey))
                return;

            string key = GetKey(typeName, storageKey);
            ICustomModule customModule = null;
            // Unknown keys are ignored; only a module held for this type and storage key is
            // refreshed.
            if (m_customModules.TryGetValue(key, out customModule))
            {
                customModule.Refresh(context);
            }
        }
        #endregion

        #region properties

        /// <summary>
        /// The logger is created on first use.
        /// </summary>
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                    m_logger = Logger.GetLogger("OBVATO.Core.CustomModuleManager");
                return m_logger;
            }
        }

        #endregion
    }
}
