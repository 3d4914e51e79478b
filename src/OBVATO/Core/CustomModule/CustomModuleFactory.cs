/*
 * Maps type names to creation functions for custom modules. When Register is called on a concrete
 * CustomModuleFactory<T>, it adds its function to the CustomModuleFactories singleton under T's
 * full type name. Create later looks that name up and invokes the function, so module names passed
 * to Create must be full type names. Create first initializes the core if that has not been done,
 * and it logs a missing factory once for each entity key and type name pair.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.CustomModule
{
    public abstract class CustomModuleFactory<T> : IRegister
        where T: class, ICustomModule
    {
        private Func<T> m_factoryFunction;
        public CustomModuleFactory(Func<T> factoryFunction)
        {
            m_factoryFunction = factoryFunction;
        }

        public void Register()
        {
            // Func<T> converts to Func<ICustomModule> through delegate covariance, which the class
            // constraint on T allows. Dictionary.Add throws if the same full name is registered
            // twice.
            CustomModuleFactories.Instance.Register(typeof(T).FullName, m_factoryFunction);
        }
    }

    public class CustomModuleFactories : Utilities.Singleton<CustomModuleFactories>
    {
        #region members
        private Logger m_logger;
        private Dictionary<string, Func<ICustomModule>> m_Factories = new Dictionary<string, Func<ICustomModule>>();
        /// <summary>
        /// Holds the "entityKey_typeName" pairs already reported as missing, so repeated lookups do
        /// not flood the log.
        /// </summary>
        private HashSet<string> m_AlreadyLogged = new HashSet<string>();
        #endregion

        #region constructor
        private CustomModuleFactories() { }
        #endregion

        #region public methods
        /// <summary>
        /// Create an object of type name
        /// </summary>
        public ICustomModule Create(string typeName, string entityKey)
        {
            using (var log = LoggerHelper.CreateMethodLogger(Log, "Create"))
            {
                if (!OBVATO.Core.DataObjects.CoreInitializer.IsInitiazed)
                {
                    OBVATO.Core.DataObjects.CoreInitializer.Intialize();
                }

                // This key is used only to deduplicate error logs. For example, entity "E1" and
                // type "X.Mod" give "E1_X.Mod".
                var key = entityKey + "_" + typeName;
                if (!m_Factories.ContainsKey(typeName))
                {
                    LogError(typeName, entityKey, log, key);
                    return null;
                }
            }
            // The factory runs after the method logger has been disposed. It returns whatever
            // object the registered function produces.
            return m_Factories[typeName]();
        }

        private void LogError(string typeName, string entityKey, MethodLogger log, string key)
        {
            if (!m_AlreadyLogged.Contains(key))
            {
                m_AlreadyLogged.Add(key);
                log.Error("There is no factory for " + typeName + " in entity key " + entityKey);
            }
        }

        internal void Register(string typeName, Func<ICustomModule> factory)
        {
            m_Factories.Add(typeName, factory);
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
                    m_logger = Logger.GetLogger("OBVATO.Core.CustomModuleFactories");
                return m_logger;
            }
        }
        #endregion
    }
}
