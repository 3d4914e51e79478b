using System;
using OBVATO.Core;
using OBVATO.Core.DataObjects;

namespace OBVATO.Jaltetro.Common
{
    /// <summary>
    /// Version 1.0 Settings
    /// 
    /// Settings:
    ///     - JaltetroWallLockPath: String, path to the restricted location
    ///     - JaltetroWallLockGroup: String, group allowed through the wall
    /// </summary>
    public class JaltetroWallSettings1_0 : CoreSettings, ISettingsHandler
    {        
        /// <summary>
        /// The setting version.
        /// </summary>
        public const string c_version = "1.0";

        /// <summary>
        /// Setting names.
        /// </summary>
        public const string c_JaltetroWallLockPath = "JaltetroWallLockPath";
        /// <summary>
        /// These names must match the literals used in JaltetroWallModule, which looks them up by
        /// string and does not use these constants.
        /// </summary>
        public const string c_JaltetroWallLockGroup = "JaltetroWallLockGroup";

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="module">Owner module</param>
        /// <param name="version">Setting version</param>
        /// <param name="keyPassword">Key for encrypt/decrypt setting data</param>
        /// <param name="context">Context the settings belong to</param>
        public JaltetroWallSettings1_0(Module module, Version version, string keyPassword, Context context = null)
            : base(module, version, keyPassword, context)
        {
            // Add settings here.
            this.AddSettingDefinition(new SettingDefinition(c_JaltetroWallLockPath, typeof(String), false));
            // Both settings are string-typed; the module reads them with "as string", so a value
            // of another type reads as null.
            this.AddSettingDefinition(new SettingDefinition(c_JaltetroWallLockGroup, typeof(String), false));
        }

        /// <summary>
        /// The name and version must match c_ModuleName and c_SettingVersion in JaltetroWallModule
        /// or these settings will not be picked up.
        /// </summary>
        public static bool CanHandle(Module module, Version settingsVersion)
        {
            bool canHandle = false;
            // The version is compared as text, so "1.0" matches while a Version built as "1.0.0"
            // does not.
            if (module.Name.Equals("JaltetroWall") && settingsVersion.ToString().Equals(c_version))
            {
                canHandle = true;
            }            
            return canHandle;
        }
    }
}
