using System;
using OBVATO.Core.DataObjects;
using System.Reflection;
using System.Runtime.InteropServices;
using OBVATO.Core.Utils;
using OBVATO.Utilities.Logging;
using Module = OBVATO.Core.DataObjects.Module;

namespace OBVATO.Core.IxdeVex
{
    /// <summary>
    /// Entry points exported to a native host with the Cdecl convention. String arguments are
    /// marshalled as ANSI LPStr.
    /// </summary>
    static class ModuleWrapperExport
    {
        /// <summary>
        /// Global module log
        /// </summary>
        private static Logger m_logger;

        /// <summary>
        /// Called to load modules. All modules in JEFiles.ini are loaded and can be closed
        /// by calling ReleaseModule.
        /// Usage:
        /// TypedefCorba_any = void l_PCALL (*CreateModuleType)(void* inValue, void*&outValue);
        /// typedef void l_PCALL (*ReleaseModuleType)(void* inValue);
        /// CreateModuleType _CreateModule = reinterpret_cast<CreateModuleType*> (::GetProcAddress (moduleHandle, "LoadModule"))
        /// ReleaseModuleType _ReleaseModule = reinterpret_cast<ReleaseModuleType*> (::GetProcAddress (moduleHandle, "ReleaseModule"))
        /// </summary>
        /// <param name="currentUser">Current JE user</param>
        /// <param name="currentDatabase">JE database</param>
        /// <param name="configurationFile">Filename of module's ini file</param>
        /// <param name="configurationKey">Section in ini file</param>
        [ExportDll("LoadModule", CallingConvention.Cdecl)]
        public static string LoadModule([MarshalAs(UnmanagedType.LPStr)] string currentUser, [MarshalAs(UnmanagedType.LPStr)] string currentDatabase, [MarshalAs(UnmanagedType.LPStr)] string configurationFile, [MarshalAs(UnmanagedType.LPStr)] string configurationKey, IntPtr parentHandle)
        {
            // Same as LoadModuleLang with English forced.
            return LoadModuleLang(currentUser, currentDatabase, configurationFile, configurationKey, parentHandle, (int) ModuleWrapperHelper.ModuleLanguage.English);
        }

        /// <summary>
        /// Called to load modules. All modules in JEFiles.ini are loaded and can be closed
        /// by calling ReleaseModule.
        /// Usage:
        /// TypedefCorba_any = void l_PCALL (*CreateModuleType)(void* inValue, void*&outValue);
        /// typedef void l_PCALL (*ReleaseModuleType)(void* inValue);
        /// CreateModuleType _CreateModule = reinterpret_cast<CreateModuleType*> (::GetProcAddress (moduleHandle, "LoadModuleLang"))
        /// ReleaseModuleType _ReleaseModule = reinterpret_cast<ReleaseModuleType*> (::GetProcAddress (moduleHandle, "ReleaseModule"))
        /// </summary>
        /// <param name="currentUser">Current JE user</param>
        /// <param name="currentDatabase">JE database</param>
        /// <param name="configurationFile">Filename of module's ini file</param>
        /// <param name="configurationKey">Section in ini file</param>
        /// <param name="LangId">0-English/1-French</param>
        [ExportDll("LoadModuleLang", CallingConvention.Cdecl)]
        public static string LoadModuleLang([MarshalAs(UnmanagedType.LPStr)]string currentUser, [MarshalAs(UnmanagedType.LPStr)]string currentDatabase, [MarshalAs(UnmanagedType.LPStr)]string configurationFile, [MarshalAs(UnmanagedType.LPStr)]string configurationKey, IntPtr parentHandle, [MarshalAs(UnmanagedType.I4)]int LangId)
        {
            Log.Debug("Loading module for {0}", configurationFile);
            IJEModuleWrapperExporter exporter = null;
            // The first class in this assembly that implements IJEModuleWrapperExporter is used.
            // GetTypes returns types in no guaranteed order, so if a second implementer is added,
            // which one is picked is unpredictable.
            Assembly currentAssembly = Assembly.GetExecutingAssembly();
            Type foundType = typeof(IJEModuleWrapperExporter);
            foreach (Type type in currentAssembly.GetTypes())
            {
                if (type.IsClass && foundType.IsAssignableFrom(type))
                {
                    // The class needs a public parameterless constructor, otherwise Activator
                    // throws here.
                    exporter = Activator.CreateInstance(type) as IJEModuleWrapperExporter;
                    if (exporter != null)
                        break;
                }
            }
            if (exporter != null)
            {
                // The host's strings and window handle are handed over unchanged. Language is
                // applied afterwards by InitModule.
                Module module = exporter.CreateModule(currentUser, currentDatabase, configurationFile, configurationKey, parentHandle);
                ModuleWrapperHelper.ModuleLanguage language = ModuleWrapperHelper.ModuleLanguage.English;
                // Only 1 selects French. Any other value, e.g. 2 or -1, keeps English.
                if (LangId == 1) language = ModuleWrapperHelper.ModuleLanguage.French;
                return ModuleWrapperHelper.InitModule(module, language);
            }
            // Empty string when no exporter class exists. The host must read it as a failed load.
            return "";
        }

        /// <summary>
        /// Called to release modules initilized with LoadModule and LoadModuleLang
        /// </summary>
        /// <param name="self">Module pointer</param>
        [ExportDll("ReleaseModule", CallingConvention.Cdecl)]
        public static void ReleaseModule([MarshalAs(UnmanagedType.LPStr)]string self)
        {
            ModuleWrapperHelper.ReleaseModule(self);
        }

        /// <summary>
        /// Called to overwrite any language set by LoadModuleLang. Use it to overrite French to English.
        /// </summary>
        /// <param name="LangId">0-English/1-French</param>
        [ExportDll("SetLanguage", CallingConvention.Cdecl)]
        public static void SetLanguage([MarshalAs(UnmanagedType.I4)]int LangId)
        {
            ModuleWrapperHelper.ModuleLanguage language = ModuleWrapperHelper.ModuleLanguage.English;
            // Same mapping as LoadModuleLang: only 1 means French.
            if (LangId == 1) language = ModuleWrapperHelper.ModuleLanguage.French;
            ModuleWrapperHelper.SetLanguage(language);
        }

        /// <summary>
        /// Called to retrieve module settings. Setting refers to entries in the
        /// module's ini file. Returns "" if setting not found.
        /// </summary>
        /// <param name="self">Module pointer</param>
        /// <param name="settingName">Setting name</param>
        /// <param name="userCode">userId in int format</param>
        /// <returns>The setting value in the JEFiles.ini file</returns>
        [ExportDll("GetSettings", CallingConvention.Cdecl)]
        public static string GetSettings([MarshalAs(UnmanagedType.LPStr)]string self, [MarshalAs(UnmanagedType.LPStr)]string settingName, [MarshalAs(UnmanagedType.LPStr)]string userCode)
        {
            // The user is passed here as a string, while SetSettings takes it as an int.
            return ModuleWrapperHelper.GetSettings(self, settingName, userCode);
        }

        /// <summary>
        /// Adds settings of type string with one value. Called to save settings in the JEFiles.ini
        /// file.
        /// </summary>
        /// <param name="self">Module pointer</param>
        /// <param name="settingName">Setting name</param>
        /// <param name="settingValue">Setting value</param>
        /// <param name="userId">Equals 0 for all users else userId is limited option</param>
        [ExportDll("SetSettings", CallingConvention.Cdecl)]
        public static bool SetSettings([MarshalAs(UnmanagedType.LPStr)]string self, [MarshalAs(UnmanagedType.LPStr)]string settingName, [MarshalAs(UnmanagedType.LPStr)]string settingValue, [MarshalAs(UnmanagedType.I4)]int userId)
        {
            return ModuleWrapperHelper.SetSettings(self, settingName, settingValue, userId);
        }

        /// <summary>
        /// Created on first use. The name is a fixed string, so it does not follow a rename of the
        /// class.
        /// </summary>
        private static Logger Log
        {
            get
            {
                if (m_logger == null)
                    m_logger = Logger.GetLogger("OBVATO.Core.IxdeVex.ModuleWrapperExport");
                return m_logger;
            }
        }
    }

    /// <summary>
    /// Factory that the load exports locate by reflection. Only one implementing class is expected
    /// in this assembly.
    /// </summary>
    internal interface IJEModuleWrapperExporter
    {
        Module CreateModule(string currentUser, string currentDatabase, string configurationFile, string configurationKey, IntPtr parentHandle);
    }
}
