/*
 * Defines the versioned setting sets for the FileSharing module. FileSharingSettings is the shared
 * base and supplies no encryptor. FileSharingSettings1_0 declares the service URL, web URL and
 * dev-mode settings. FileSharingSettings1_1 derives from it and adds benchmark and
 * expiration-notice settings, so a 1.1 instance holds all six definitions. Each versioned class
 * has a static CanHandle that matches the module name and an exact version string.
 */
using System;
using OBVATO.Core.DataObjects;
using OBVATO.Core.ErrorLogging;
using OBVATO.Utilities;
using OBVATO.Core;

namespace OBVATO.FileSharing.Client
{
    public class FileSharingSettings : Settings
    {
        public FileSharingSettings(Module module, Version version, string keyPassword, Context context = null)
            : base(module, version, keyPassword, context)
        { 
        
        }

        protected override Encryptor CreateEncryptor(string keyPassword)
        {
            return null;
        }
    }

    public class FileSharingSettings1_1 : FileSharingSettings1_0, ISettingsHandler
    {
        #region Constants
        public const string c_version = "1.1";
        public const string c_BenchmarkSharingServiceURL = "BenchmarkSharingServiceURL";
        public const string c_BenchmarkSharingServiceURLValues = "BenchmarkSharingServiceURLValues";
        public const string c_FileSharingExpirationNotifyDays = "FileSharingExpirationNotifyDays";
        #endregion

        public FileSharingSettings1_1(Module module, Version version, string keyPassword, Context context = null)
            : base(module, version, keyPassword, context)
        {
            // All three are global; the notify-days default of 10 mirrors the module's fallback,
            // and the null default for benchmark values is turned by the module into a new
            // BenchmarkURLValues.
            this.AddSettingDefinition(new SettingDefinition(FileSharingSettings1_1.c_BenchmarkSharingServiceURL, typeof(string), false, SettingScope.Global, string.Empty));
            this.AddSettingDefinition(new SettingDefinition(FileSharingSettings1_1.c_BenchmarkSharingServiceURLValues, typeof(OBVATO.Core.MetaData.BenchmarkURLValues), false, SettingScope.Global, null));
            this.AddSettingDefinition(new SettingDefinition(FileSharingSettings1_1.c_FileSharingExpirationNotifyDays, typeof(int), false, SettingScope.Global, 10));
     
        }

        /// <summary>
        /// Hides the 1.0 method with new. Matching compares strings exactly: Version("1.1") prints
        /// "1.1" and matches, but a Version built as 1.1.0 prints "1.1.0" and does not.
        /// </summary>
        public new static bool CanHandle(Module module, Version settingsVersion)
        {
            bool bRet = false;
            if (module.Name.Equals("FileSharing") && settingsVersion.ToString().Equals(c_version))
            {
                bRet = true;
            }
            return bRet;
        }
    }


    public class FileSharingSettings1_0 : FileSharingSettings, ISettingsHandler
    {
        #region Constants
        public const string c_version = "1.0";
        public const string c_IsDevMode = "FileSharingIsDevMode";
        public const string c_FileSharingServiceURL = "FileSharingServiceURL";
        public const string c_FileSharingWebURL = "FileSharingWebURL"; 
        #endregion

        public FileSharingSettings1_0(Module module, Version version, string keyPassword, Context context = null)
            : base(module, version, keyPassword, context)
        {
            // Null defaults let the module's getters fall back to mode-specific constants;
            // IsDevMode reads the null flag as false.
            this.AddSettingDefinition(new SettingDefinition(FileSharingSettings1_0.c_FileSharingServiceURL, typeof(string), false, SettingScope.Global, null));
            this.AddSettingDefinition(new SettingDefinition(FileSharingSettings1_0.c_FileSharingWebURL, typeof(string), false, SettingScope.Global, null));
            this.AddSettingDefinition(new SettingDefinition(FileSharingSettings1_0.c_IsDevMode, typeof(bool), false, SettingScope.Global, null));
        }


        /// <summary>
        /// The module name must equal "FileSharing" exactly, the same string as the module's
        /// c_ModuleName.
        /// </summary>
        public new static bool CanHandle(Module module, Version settingsVersion)
        {
            bool bRet = false;
            if (module.Name.Equals("FileSharing") && settingsVersion.ToString().Equals(c_version))
            {
                bRet = true;
            }
            return bRet;
        }

    }
}
