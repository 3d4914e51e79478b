/*
 * Declares the four per-user settings of the module's version 1.0 and tells the settings loader,
 * through CanHandle, whether this class applies. All four are user-scoped with no default value.
 * The token is stored as a BusinessConnectAuth object, the other three as strings.
 */
using System;
using OBVATO.Core.DataObjects;

namespace OBVATO.Core.BusinessConnect
{
    /// <summary>
    /// The settings of the phone service module, version 1.0: each user's sign-in (user name,
    /// extension, password) and the token kept between sessions.
    /// </summary>
    public class BusinessConnectSettings1_0 : BusinessConnectSettings, ISettingsHandler
    {
        public const string c_version = "1.0";
        public const string c_Username = "BusinessConnectUsername";
        public const string c_Extension = "BusinessConnectExtension";
        public const string c_UserPassword = "BusinessConnectUserPassword";
        public const string c_Token = "BusinessConnectToken";

        public BusinessConnectSettings1_0(Module module, Version version, String keyPassword, Context context = null)
            : base(module, version, keyPassword, context)
        {
            AddSettingDefinition(new SettingDefinition(c_Username, typeof(string), false, SettingScope.User, null));
            AddSettingDefinition(new SettingDefinition(c_Extension, typeof(string), false, SettingScope.User, null));
            AddSettingDefinition(new SettingDefinition(c_UserPassword, typeof(string), false, SettingScope.User, null));
            AddSettingDefinition(new SettingDefinition(c_Token, typeof(BusinessConnectAuth), false, SettingScope.User, null));
        }

        public static bool CanHandle(Module module, Version settingsVersion)
        {
            // Both must match exactly: the module name is compared case-sensitively and the
            // version text must be '1.0', so a Version of 1.0.0 is not handled.
            return module.Name.Equals("BusinessConnect") && settingsVersion.ToString().Equals(c_version);
        }
    }
}
