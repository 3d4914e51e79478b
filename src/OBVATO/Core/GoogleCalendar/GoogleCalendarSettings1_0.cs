using System;
using OBVATO.Core;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;

namespace OBVATO.Core.GoogleCalendar
{
    /// <summary>
    ///     Settings Version 1.0
    /// </summary>
    public class GoogleCalendarSettings1_0 : GoogleCalendarSettings, ISettingsHandler
    {
        /// <summary>
        /// Must match the module's settings version ("1.0") for CanHandle to select this handler.
        /// </summary>
        public const string c_version = "1.0";

        /// <summary>
        /// Setting key for the target calendar id; an empty value disables synchronization.
        /// </summary>
        public const string c_GoogleCalendarKey = "GoogleCalendarKey";
        /// <summary>
        /// Setting key for the installation-wide event id prefix.
        /// </summary>
        public const string c_GoogleCalendarUUID = "GoogleCalendarUUID"; 

        /// <summary>
        /// Created once and then reused for every later call.
        /// </summary>
        private Encryptor m_encryptor;

        /// <summary>
        ///     Initializes a new instance of the <see cref="GoogleCalendarSettings1_0" /> class.
        /// </summary>
        /// <param name="module">The module.</param>
        /// <param name="version">The version.</param>
        /// <param name="keyPassword">The key password.</param>
        public GoogleCalendarSettings1_0(Module module, Version version, string keyPassword, Context context = null) :
            base(module, version, keyPassword, context)
        {
            // Both settings are string settings with user scope.
            AddSettingDefinition(new SettingDefinition(GoogleCalendarSettings1_0.c_GoogleCalendarKey, typeof(string), false, SettingScope.User));
            AddSettingDefinition(new SettingDefinition(GoogleCalendarSettings1_0.c_GoogleCalendarUUID, typeof(string), false, SettingScope.User));
        }

        /// <summary>
        ///     Determines whether this handler can handle the module with the specified settings version.
        /// </summary>
        /// <param name="module">The module.</param>
        /// <param name="settingsVersion">The settings version.</param>
        /// <returns>Returns true if it is possible otherwise false</returns>
        public static bool CanHandle(Module module, Version settingsVersion)
        {
            bool canHandle = false;
            // The name is compared as a literal, so it must stay equal to the module's name.
            if (module.Name.Equals("GoogleCalendar") && settingsVersion.ToString().Equals(c_version))
            {
                canHandle = true;
            }

            return canHandle;
        }

        /// <summary>
        ///     Create an Encryptor instance.
        /// </summary>
        /// <param name="keyPassword">The key password.</param>
        /// <returns>Returns an Encryptor instance</returns>
        protected override Encryptor CreateEncryptor(string keyPassword)
        {
            // The key is derived only on the first call; later calls ignore keyPassword.
            if (m_encryptor == null)
            {
                // The IV is derived from this fixed type name, so renaming the class would make
                // stored values unreadable.
                byte[] initializationVector = ComputeInitializationVector("OBVATO.Core.GoogleCalendar.GoogleCalendarSettings1_0");
                byte[] key = Encryptor.GenerateKey(keyPassword, initializationVector);
                m_encryptor = new Encryptor(key, initializationVector);
            }

            return m_encryptor;
        }
    }
}
