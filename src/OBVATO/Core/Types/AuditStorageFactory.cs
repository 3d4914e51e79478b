using OBVATO.Core.DataObjects;
using OBVATO.Core.Interface;
using OBVATO.Utilities;
using OBVATO.Utilities.Logging;
using System;
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.Core.Types
{
    /// <summary>
    /// Singleton pour la fabrique des Storage de logging (pour pouvoir avoir plusieurs avec la même interface)
    /// </summary>
    public class AuditStorageFactories: Singleton<AuditStorageFactories>
    {
        #region Attributes

        /// <summary>
        /// Dictionnaire des différents classes
        /// </summary>
        private Dictionary<string, Func<Context, IBusinessObjectLoggingStorage>> m_Factories = new Dictionary<string, Func<Context, IBusinessObjectLoggingStorage>>();

        /// <summary>
        /// The logger
        /// </summary>
        private Logger m_logger;
        #endregion

        #region Methods

        /// <summary>
        /// Creates an instance of the ILoggingStorage class using the factory method registered with the given name.
        /// </summary>
        /// <param name="name">The name for which to look up the factory method.</param>
        /// <param name="context">L'environnement d'exécution de l'application</param>
        /// <returns>An instance of the ILoggingStorage class.</returns>
        public IBusinessObjectLoggingStorage Create(string name, Context context)
        {
            using(LoggerHelper.CreateMethodLogger(Log, "Create"))
            {
                // Initialize core libraries
                if (!CoreInitializer.IsInitiazed)
                {
                    // The core is initialized lazily here so that registrations made during
                    // initialization exist before the lookup.
                    CoreInitializer.Intialize();
                }

                // An unknown name gives null instead of throwing.
                if (!m_Factories.ContainsKey(name))
                {
                    return null;
                }
            }
            // The factory runs outside the method logger scope, so exceptions it throws are not
            // covered by that logging.
            return m_Factories[name](context);
        }

        /// <summary>
        /// Registers the expansion factory method as a creation method for a named type.
        /// </summary>
        /// <param name="name">The name used to look up the factory method.</param>
        /// <param name="m_factoryFunction">The factory method to create instances.</param>
        /// <exception cref="ArgumentNullException">is thrown (see cref) if name is null.</exception>
        public void Register(string name, Func<Context, IBusinessObjectLoggingStorage> m_factoryFunction)
        {
            // Dictionary.Add throws ArgumentException on a duplicate name and
            // ArgumentNullException on a null one; registering twice is therefore an error.
            m_Factories.Add(name, m_factoryFunction);
        }
        #endregion

        #region Private properties
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("AuditStorageFactories");
                }

                return m_logger;
            }
        }
        #endregion
    }

    /// <summary>
    /// Use to register the method and the type of classes derived from ILoggingStorage.
    /// Use by the singleton AuditStorageFactories
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public abstract class AuditStorageFactoryRegister<T> : IRegister
    where T : IBusinessObjectLoggingStorage
    {
        #region Attributes
        private Func<Context, IBusinessObjectLoggingStorage> m_factoryFunction;
        private string m_Name;
        #endregion

        #region Methods
        /// <summary>
        /// Registers the factory method with a singleton managing a collection of factory methods indexed by type
       /// </summary>
        public void Register()
        {
            // A register instance can be used only once per name, since a second call throws on
            // the duplicate key.
            Singleton<AuditStorageFactories>.Instance.Register(m_Name, m_factoryFunction);
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Default constuctor
        /// </summary>
        /// <param name="name">The name used in the factory to look up for the appropriate factory method.</param>
        /// <param name="factoryFunction">The factory method</param>
        public AuditStorageFactoryRegister(string name, Func<Context, IBusinessObjectLoggingStorage> factoryFunction)
        {
            m_factoryFunction = factoryFunction;
            m_Name = name;
        }
        #endregion
    }
}
