/*
 * Defines the named settings of version 1.0 of the conflict module and registers each one, with
 * its type, Context scope and default value, when an instance is constructed. ConflictModule reads
 * and writes each value under these key constants. The static CanHandle check tells whether this
 * handler matches a given module name and settings version.
 */
using System;
using OBVATO.Utilities;

using OBVATO.Core;
using OBVATO.Core.DataObjects;

namespace OBVATO.ConflictModule
{
    /// <summary>
    /// This class wraps encryption over some module config setting
    /// The idea is to protect the settings each time the Module/Setting would change their version.
    /// Whenever a new setting version be created or extended, another concrete handler could be created as well
    /// </summary>
    public class ConflictSettings1_0 : ConflictSettings, ISettingsHandler
    {
        /// <summary>
        /// The settings version
        /// </summary>
        public const string c_version           = "1.0";

        public const string c_IsEnabled         = "ConflictIsEnabled";
        public const string c_LastSynch         = "ConflictLastSynch";

        public const string c_ConflictEntityKeySource = "ConflictEntityKeySource";

        public const string c_ConflictEntityName = "ConflictEntityName";
        public const string c_ConflictRegistrationKey = "ConflictRegistrationKey";
        public const string c_ConflictManagementKey = "ConflictManagementKey";
        public const string c_ConflictRemoteApiUrl = "ConflictRemoteApiUrl";
        public const string c_ConflictIsUpToDate = "ConflictIsUpToDate";
        public const string c_ConflictDefaultCustomView = "DefaultCustomView";

        /// <summary>
        /// Each definition gives a name, a value type, a flag left false for all of them, Context
        /// scope and a default. IsEnabled defaults to true and IsUpToDate to false; LastSynch, the
        /// entity key source and the entity name default to null; the remaining strings default to
        /// empty.
        /// </summary>
        public ConflictSettings1_0(Module module, Version version, string keyPassword, Context context = null)
            : base(module, version, keyPassword, context)
        {
            //Internal settings
            AddSettingDefinition(new SettingDefinition(c_IsEnabled, typeof(bool), false, SettingScope.Context, true));
            AddSettingDefinition(new SettingDefinition(c_LastSynch, typeof(DateTime), false, SettingScope.Context, null));
            AddSettingDefinition(new SettingDefinition(c_ConflictEntityKeySource, typeof(string), false, SettingScope.Context, null));

            AddSettingDefinition(new SettingDefinition(c_ConflictEntityName, typeof(string), false, SettingScope.Context, null));

            AddSettingDefinition(new SettingDefinition(c_ConflictRegistrationKey, typeof(string), false, SettingScope.Context, string.Empty));
            AddSettingDefinition(new SettingDefinition(c_ConflictRemoteApiUrl, typeof(string), false, SettingScope.Context, string.Empty));
            AddSettingDefinition(new SettingDefinition(c_ConflictManagementKey, typeof(string), false, SettingScope.Context, string.Empty));
            AddSettingDefinition(new SettingDefinition(c_ConflictIsUpToDate, typeof(bool), false, SettingScope.Context, false));
            AddSettingDefinition(new SettingDefinition(c_ConflictDefaultCustomView, typeof(string), false, SettingScope.Context, string.Empty));
        }

        public static bool CanHandle(Module module, Version settingsVersion)
        {
            bool response = false;

            // The name check is an ordinal, case-sensitive comparison, and the version is compared
            // by its string form. For example, new Version("1.0") gives "1.0" and matches, while
            // new Version("1.0.0") gives "1.0.0" and does not.
            if (module.Name.Equals(ConflictModule.c_ModuleName) && settingsVersion.ToString().Equals(c_version))
                response = true;

            return response;
        }
    }

}
