/*
 * Resolves the converter factory for a data contract type. Initialise scans the loaded
 * OBVATO.ImportExport assemblies plus this assembly, then loads matching DLLs from the executing
 * assembly's folder that are not loaded yet. Each concrete IConverterFactory it finds is created
 * and its Register method is called, which comes back to Add. Get expects Initialise to have run,
 * and it matches the exact full type name with no fallback to base types.
 */
using OBVATO.DataContracts;
using OBVATO.Utilities;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;

namespace OBVATO.ImportExport
{
    /// <summary>
    /// Maps contract full type names to factories, filled by scanning OBVATO.ImportExport
    /// assemblies.
    /// </summary>
    public class ConverterFactories : Singleton<ConverterFactories>
    {
        #region Constructors

        private ConverterFactories()
        {
            m_factories = new Dictionary<string, IConverterFactory>();
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Returns at once after any assembly has been fully scanned, because the flag is set in
        /// RegisterConverters(Assembly). A failure in one loaded assembly is traced and the next
        /// one is tried; a failure while listing or loading files ends the scan silently.
        /// </summary>
        public void Initialise()
        {
            if (m_isInitialized)
                return;

            try
            {
                var assemblies = AppDomain.CurrentDomain.GetAssemblies().Where(
                            x => x.FullName.StartsWith("OBVATO.ImportExport") || x == typeof(ConverterFactories).Assembly).ToArray();
                foreach (var assembly in assemblies)
                {
                    try
                    {
                        RegisterConverters(assembly);
                    }
                    catch (Exception ex)
                    {
                        Trace.TraceError("Failed to register converters from {0}: {1}", assembly.FullName, ex);
                    }
                }

                // Files come from the folder of the executing assembly and must start with
                // OBVATO.ImportExport. A file is skipped when the full name of a loaded assembly
                // starts with its name, so no assembly is scanned twice.
                string dir = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);

                var fileNames = Directory.EnumerateFiles(dir, "OBVATO.*.dll").Where(x => System.IO.Path.GetFileName(x).StartsWith("OBVATO.ImportExport") &&
                            !assemblies.Any(a => a.FullName.StartsWith(System.IO.Path.GetFileNameWithoutExtension(x),
                            StringComparison.InvariantCultureIgnoreCase))).ToArray();

                foreach (var fileName in fileNames)
                {
                    RegisterConverters(fileName);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The first registration wins unless the newcomer's type equals or derives from the
        /// registered factory's type, in which case the newcomer replaces it. For example, a
        /// subclass of ActorConverterFactory that registers DCActor after the base replaces the
        /// base, while an unrelated factory registering DCActor is ignored.
        /// </summary>
        public void Add(IConverterFactory factory, Type dataContractType)
        {
            string typeName = dataContractType.FullName;

            if (!m_factories.ContainsKey(typeName))
            {
                m_factories.Add(typeName, factory);
            }
            else
            {
                var factory1 = m_factories[typeName];
                if (factory1.GetType().IsAssignableFrom(factory.GetType()))
                {
                    m_factories[typeName] = factory;
                }
            }
        }

        /// <summary>
        /// Returns null when nothing is registered for the exact type name; the assertions fire
        /// only in debug builds.
        /// </summary>
        public IConverterFactory Get(Type dataContractType)
        {
            Debug.Assert(m_isInitialized, "ConverterFactories is not initialized make sure to call Initialise() before attempting to use it!");

            string dataContractName = dataContractType.FullName;

            if (!m_factories.ContainsKey(dataContractName))
            {
                Debug.Assert(false, string.Format("No converter factory associated with {0}", dataContractName));
                return null;
            }

            return m_factories[dataContractName];
        }

        #endregion

        #region Private Helpers

        /// <summary>
        /// Load errors for a file are swallowed, so an unloadable DLL contributes no factories.
        /// </summary>
        private void RegisterConverters(string fileName)
        {
            try
            {
                var assembly = Assembly.LoadFrom(fileName);
                if (assembly != null)
                {
                    RegisterConverters(assembly);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Every concrete class implementing IConverterFactory is instantiated, so each needs a
        /// public parameterless constructor. The order of the types decides which factory registers
        /// first for a contract, and that matters for the replacement rule in Add.
        /// </summary>
        private void RegisterConverters(Assembly assembly)
        {
            if (assembly != null)
            {
                Type type = typeof(IConverterFactory);
                
                foreach (var type1 in assembly.GetTypes())
                {
                    if (type1.IsClass && !type1.IsAbstract && type.IsAssignableFrom(type1))
                    {
                        var factory = Activator.CreateInstance(type1) as IConverterFactory;
                        factory.Register();    
                    }
                }

                // This is reached only when the whole assembly is scanned without an exception,
                // even if it held no factories.
                m_isInitialized = true;
            }

        }

        #endregion

        #region Private Variables

        private Dictionary<string, IConverterFactory> m_factories;
        private bool m_isInitialized;
        #endregion
    }
}
