/*
 * Declares the three application-scoped settings of the JurisMandat module for settings version
 * 1.0. CanHandle tells callers whether this handler fits a given module and version.
 * JurisMandatModule reads these keys with the same literal strings.
 */
using System;

using OBVATO.Utilities;
using OBVATO.Core.DataObjects;

namespace OBVATO.Core
{
    public class JurisMandatSettings1_0 : CoreSettings, ISettingsHandler
    {
        #region constants

        /// <summary>
        /// The version number for the settings.
        /// </summary>
        public const string c_version = "1.0";
        /// <summary>
        /// The leading space is part of the key, and JurisMandatModule.IsDevMode reads the same
        /// spaced string, so the two must stay identical.
        /// </summary>
        public const string c_JurisMandatIsDevMode = " JurisMandatIsDevMode";
        public const string c_PublicCreateUserLoginAccessName = "PublicCreateUserLoginAccessName";
        public const string c_PublicCreateUserLoginRoleLinkName = "PublicCreateUserLoginRoleLinkName";
        #endregion constants

        #region constructor

        public JurisMandatSettings1_0(Module module, Version version, string keyPassword, Context context = null)
            : base(module, version, keyPassword, context)
        {

            // The flag is typed bool and passes false as the last argument, while the two name
            // settings below are strings that pass null there.
            AddSettingDefinition(new SettingDefinition(c_JurisMandatIsDevMode, typeof(bool), false, SettingScope.Application, false ));
            AddSettingDefinition(new SettingDefinition(c_PublicCreateUserLoginAccessName, typeof(string), false, SettingScope.Application, null));
            AddSettingDefinition(new SettingDefinition(c_PublicCreateUserLoginRoleLinkName, typeof(string), false, SettingScope.Application, null));
            
        }

        #endregion constructor

        #region static methods

        /// <summary>
        /// Checks whether this handler instance can handle the specified
        /// module and settings version.
        /// </summary>
        /// <param name="module"></param>
        /// <param name="settingsVersion"></param>
        /// <returns></returns>
        public static bool CanHandle(Module module, Version settingsVersion)
        {
            bool returnValue = false;
            // Both tests are exact and ordinal: a Version built as 1.0 prints "1.0" and matches,
            // but one built as 1.0.0 prints "1.0.0" and does not; a null module or version throws.
            if (
                module.Name.Equals("JurisMandat") &&
                settingsVersion.ToString().Equals(c_version)
                )
            {
                returnValue = true;
            }

            return returnValue;
        }

        #endregion static methods
    }
}
