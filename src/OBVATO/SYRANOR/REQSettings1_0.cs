/*
 * Defines the version 1.0 SYRANOR settings and the encryptor they use. The constructor registers
 * every setting name that REQModule's properties read, each with a type and, for some, a scope or
 * default. CanHandle accepts exactly the module name and version that REQModule passes to its
 * base. CreateEncryptor builds one encryptor from the key string on first use and keeps it for the
 * object's lifetime.
 */
using System;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;

namespace OBVATO.SYRANOR
{
    public class REQSettings1_0 : REQSettings, ISettingsHandler
    {
        /// <summary>
        /// Version for this settings.
        /// </summary>
        [Obsolete]
        public const string c_version = "1.0";

        [Obsolete]
        public const string c_IsDevMode = "SYRANORIsDevMode";

        [Obsolete]
        public const string c_SYRANORUsername = "SYRANORUsername";

        [Obsolete]
        public const string c_SYRANORPassword = "SYRANORPassword";

        [Obsolete]
        public const string c_SYRANORServiceTokenURL = "SYRANORServiceTokenURL";

        [Obsolete]
        public const string c_SYRANORClientID = "SYRANORClientID";

        [Obsolete]
        public const string c_SYRANORUserID = "SYRANORUserID";

        [Obsolete]
        public const string c_SYRANORServiceURL = "SYRANORServiceURL";

        public const string c_ServiceURL = "REQServiceURL";

        public const string c_DefaultServiceURL = "https://api.service.example/REService/api";

        private Encryptor m_encryptor;

        public REQSettings1_0(Module module, Version version, string keyPassword, Context context = null)
            : base(module, version, keyPassword, context)
        {
            this.AddSettingDefinition(new SettingDefinition(c_SYRANORUsername, typeof(string)));
            this.AddSettingDefinition(new SettingDefinition(c_SYRANORPassword, typeof(string), true));
            this.AddSettingDefinition(new SettingDefinition(c_SYRANORServiceTokenURL, typeof(string), false, SettingScope.Module));
            this.AddSettingDefinition(new SettingDefinition(c_SYRANORClientID, typeof(string)));
            this.AddSettingDefinition(new SettingDefinition(c_SYRANORUserID, typeof(string), false, SettingScope.User));
            this.AddSettingDefinition(new SettingDefinition(c_SYRANORServiceURL, typeof(string)));
            this.AddSettingDefinition(new SettingDefinition(c_IsDevMode, typeof(bool)));
            // This is the only definition with a default value; REQModule.ServiceURL reads it
            // under the name REQServiceURL.
            this.AddSettingDefinition(new SettingDefinition(c_ServiceURL, typeof(string), false, SettingScope.Module, c_DefaultServiceURL));
        }

        protected override Encryptor CreateEncryptor(string keyPassword)
        {
            // The encryptor is built once and cached, so later calls return the same object and
            // ignore their keyPassword argument.
            if (m_encryptor == null)
            {
                // The fixed string is the input to the IV, and the IV also goes into GenerateKey,
                // so changing the string changes the inputs to both the IV and the key.
                var ivector = this.ComputeInitializationVector("OBVATO.SYRANOR.SYRANORSettings1_0");
                var key = OBVATO.Utilities.Encryptor.GenerateKey(keyPassword, ivector);
                m_encryptor = new OBVATO.Utilities.Encryptor(key, ivector);
            }

            return m_encryptor;
        }

        /// <summary>
        /// Declared new to hide the base class's static CanHandle, so calls made through
        /// REQSettings1_0 resolve here.
        /// </summary>
        public static new bool CanHandle(Module module, Version settingsVersion)
        {
            var result = false;

            // The match is case-sensitive and uses the version's string form: new Version("1.0")
            // passes, but new Version(1, 0, 0) prints as "1.0.0" and fails. Both module and
            // settingsVersion must be non-null.
            if (module.Name.Equals("SYRANOR") && settingsVersion.ToString().Equals(REQSettings1_0.c_version))
            {
                result = true;
            }

            return result;
        }
    }
}
