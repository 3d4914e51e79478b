using OBVATO.Core.DataObjects;
using OBVATO.Utilities.Logging;
using System;
using System.Collections.Generic;

namespace OBVATO.Core.Utils
{
    /// <summary>
    /// Class encapsulating and managing the communication of modules, especially those on the C/C++ side.
    /// </summary>
    public static class ModuleWrapperHelper
    {
        #region Internal type definition
        /// <summary>
        /// Ennumerates the languages available for all strings inside modules
        /// </summary>
        public enum ModuleLanguage
        {
            French,
            English
        }
        #endregion //Internal type definition

        #region Private attributes 
        /// <summary>
        /// Dictionnary of all modules loaded in this component
        /// </summary>
        private static Dictionary<string, Module> ModuleDictionnary = new Dictionary<string, Module>();

        /// <summary>
        /// Singleton instance of the logger
        /// </summary>
        private static Logger m_logger = null;
        #endregion //Private attributes

        #region modules management

        /// <summary>
        /// Initializes and front the module. This access ensures the moduleId is universally unique
        /// </summary>
        /// <param name="module">The module to allocate</param>
        /// <param name="Language">The language to initialize the module with</param>
        /// <returns>A unique id assoiated with this module. Return empty string on failure</returns>
        public static string InitModule(Module module, ModuleLanguage Language = ModuleLanguage.French)
        {
 
            // The method logger wraps the whole body, so its scope covers both the success and the
            // failure return.
            using (LoggerHelper.CreateMethodLogger(Log, "InitModule"))
            {
                // The language is set before Initialize so that any localized strings the module
                // builds during initialization use the requested culture; this changes the culture
                // of the calling thread, not just of this module.
                SetLanguage(Language);
                if (module.Initialize())
                {
                    // A fresh GUID per call means the same module instance initialized twice gets
                    // two separate ids, both pointing at it.
                    string objectUID = System.Guid.NewGuid().ToString();
                    // The dictionary is static and unsynchronized, so concurrent InitModule or
                    // ReleaseModule calls from several threads can corrupt it.
                    ModuleDictionnary[objectUID] = module;
                    return objectUID;
                }
                else
                {
                    Log.Error("Failed to Initialize module {0}", module.GetType().Name);
                    // An empty string is the failure marker; callers must check for it, since
                    // GetModule with it simply returns null.
                    return "";
                }
            }
        }

        /// <summary>
        /// Change the language for all the LocalizableString of the library
        /// </summary>
        /// <param name="Language">The variable encapsulated the language to be used</param>
        public static void SetLanguage(ModuleLanguage Language = ModuleLanguage.French)
        {
            // French is the fallback for any value other than English, including values cast from
            // undefined integers.
            var strLanguage = "fr-ca";
            if (Language == ModuleLanguage.English)
            {
                strLanguage = "en-ca";
            }
            System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo(strLanguage);
            // The UI culture is set to the same object so resource lookups and formatting agree on
            // one language.
            System.Globalization.CultureInfo.CurrentUICulture = System.Globalization.CultureInfo.CurrentCulture;
        }

        /// <summary>
        /// Release and frees the resources used by the module. USE this method at plugin release or when released a COM ptr
        /// </summary>
        /// <param name="moduleId">The ID used for this particular module</param>
        public static void ReleaseModule(string moduleId)
        {
            // GetModule throws ArgumentNullException on a null id, because Dictionary.TryGetValue
            // rejects null keys.
            Module module = GetModule(moduleId);
            if (module != null)
            {
                // The entry is removed before Dispose so that a throwing Dispose still leaves the
                // id unregistered.
                ModuleDictionnary.Remove(moduleId);
                if (module is IDisposable)
                {
                    ((IDisposable)module).Dispose();
                }
            }

        }

        /// <summary>
        /// Retreives a module using its ID
        /// </summary>
        /// <param name="moduleId">The ID used for this particular module</param>
        /// <returns>The Module managed by the ModuleWrapperHelper or NULL</returns>
        public static Module GetModule(string moduleId)
        {
            Module module;
            // On a missing id TryGetValue leaves module as null, which is the documented "not
            // found" result.
            ModuleDictionnary.TryGetValue(moduleId, out module);
            return module;
        }

        /// <summary>
        /// Gets a setting from a particular module. Uses fully qualified name of the setting
        /// </summary>
        /// <param name="moduleId">The ID used for this particular module</param>
        /// <param name="settingName">The Fully qualified name of the setting to get. Ex Classname.Property</param>
        /// <param name="userCode">Extended options argument to get setting for a particular user</param>
        /// <returns>The value of the setting converted into a string or null</returns>
        public static string GetSettings(string moduleId, string settingName, string userCode = null)
        {

            Module module = GetModule(moduleId);
            if (module != null)
            {
                // userCode is not passed on; the lookup is never per user here.
                var setting = module.Settings.GetSetting(settingName);
                if (setting != null)
                {
                    if (setting.Value != null)
                    {
                        // The value is formatted with the current culture, so a double such as 1.5
                        // reads "1,5" after SetLanguage(French).
                        return setting.Value.ToString();
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Gets a setting from a particular module. Uses fully qualified name of the setting
        /// </summary>
        /// <param name="moduleId">The ID used for this particular module</param>
        /// <param name="settingName">The Fully qualified name of the setting to get. Ex Classname.Property</param>
        /// <param name="userCode">Extended options argument to get setting for a particular user</param>
        /// <returns>The value of the setting converted into a boolean or false</returns>
        public static bool GetSettingsBool(string moduleId, string settingName, string userCode = null)
        {

            Module module = GetModule(moduleId);
            if (module != null)
            {
                var setting = module.Settings.GetSetting(settingName);
                if (setting != null)
                {
                    if (setting.Value != null)
                    {
                        // The direct unboxing cast throws InvalidCastException when the stored
                        // value is not a bool; it is not caught here.
                        return (bool)setting.Value;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Sets a setting to a new value for a particular module and then refresh the setting hive. Uses fully qualified name of the setting 
        /// </summary>
        /// <param name="moduleId">The ID used for this particular module</param>
        /// <param name="settingName">The Fully qualified name of the setting to set. Ex Classname.Property</param>
        /// <param name="settingValue">The new value of the setting</param>
        /// <param name="userId">Extended options argument to set setting for a particular user</param>
        /// <returns>True on success</returns>
        public static bool SetSettings(string moduleId, string settingName, string settingValue, int userId = 0)
        {
            bool success = false;
            Module module = GetModule(moduleId);
            if (module != null)
            {
                var setting = module.Settings.GetSetting(settingName);
                // A null settingValue is refused outright, rather than clearing the setting.
                if ((setting != null) && (settingValue != null))
                {
                    try
                    {
                        // Parsing uses the invariant culture, so "1.5" converts to 1.5 whatever
                        // language was set; a value that cannot be converted throws and ends in
                        // false.
                        var value = System.Convert.ChangeType(settingValue, setting.Definition.Type, System.Globalization.CultureInfo.InvariantCulture);
                        module.Settings.SetSettingValue(settingName, value, userId);
                        // Saving after every set persists each change on its own; any exception
                        // from set or save is swallowed and reported only as false.
                        module.Settings.SaveSettings();
                        success = true;
                    }
                    catch
                    {

                    }
                }
            }
            return success;
        }

        /// <summary>
        /// Sets a setting to a new value for a particular module and then refresh the setting hive. Uses fully qualified name of the setting 
        /// </summary>
        /// <param name="moduleId">The ID used for this particular module</param>
        /// <param name="settingName">The Fully qualified name of the setting to set. Ex Classname.Property</param>
        /// <param name="settingValue">The new value of the setting</param>
        /// <param name="userId">Extended options argument to set setting for a particular user</param>
        /// <returns>True on success</returns>
        public static bool SetSettingsBool(string moduleId, string settingName, bool settingValue, int userId = 0)
        {
            bool success = false;
            Module module = GetModule(moduleId);
            // No type check is made here; the bool is handed as is to a setting whose defined type
            // may differ.
            if ((module != null) && (module.Settings.GetSetting(settingName) != null))
            {
                try
                {
                    module.Settings.SetSettingValue(settingName, settingValue, userId);
                    module.Settings.SaveSettings();
                    success = true;
                }
                catch
                {

                }

            }
            return success;
        }
        #endregion //modules management

        #region Private properties
        private static Logger Log
        {
            get
            {
                // Lazy creation without locking can create the logger more than once under
                // concurrency; the last assignment wins.
                if(m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.Utils.ModuleWrapperHelper");
                }
                return m_logger;
            }
        }
        #endregion //Private attributes
    }
}
