using OBVATO.Core.DataObjects;
using OBVATO.Utilities;
using System;

namespace OBVATO.RENBEDOR
{


    /// <summary>
    /// The first version of settings
    /// </summary>
    public class RENBEDORSettings1_0 : RENBEDORSettings, ISettingsHandler
    {
        //version id constant
        public const string c_version = "1.0";

        //predefined indexers
        public const string c_IsDevMode = "RENBEDORIsDevMode";
        public const string c_ClientUsername = "RENBEDORUsername";
        public const string c_ClientPassword = "RENBEDORPassword";
        public const string c_JurisUsername = "RENBEDORJurisUsername";
        public const string c_JurisPassword = "RENBEDORJurisPassword";
        public const string c_RENBEDORServiceURL = "RENBEDORServiceURL";

        // default service account username/password for RENBEDOR
        public const string c_DefaultJurisUsername = "<RENBEDOR_USERNAME>";
        public const string c_DefaultJurisPassword = "<RENBEDOR_PASSWORD>";

        public const string c_DefaultDevJurisUsername = "<RENBEDOR_DEV_USERNAME>";
        public const string c_DefaultDevJurisPassword = "<RENBEDOR_DEV_PASSWORD>";

        private Encryptor m_encryptor;

        /// <summary>
        /// Constructor (always call base class inner constructor)
        /// </summary>
        /// <param name="id"></param>
        /// <param name="version"></param>
        public RENBEDORSettings1_0(Module module, Version version, string keyPassword, Context context = null)
            : base(module, version, keyPassword, context)
        {
            // The third argument marks a setting as encrypted. Both passwords are encrypted and
            // the usernames are not.
            this.AddSettingDefinition(new SettingDefinition(c_ClientUsername, typeof(string)));
            this.AddSettingDefinition(new SettingDefinition(c_ClientPassword, typeof(string), true));

            // Module scope holds one value per module instead of one per user.
            this.AddSettingDefinition(new SettingDefinition(c_RENBEDORServiceURL, typeof(string), false, SettingScope.Module));
            this.AddSettingDefinition(new SettingDefinition(c_IsDevMode, typeof(System.Boolean), false, SettingScope.Module));
            // The production account is the default here, so a fresh install starts in production
            // until IsDevMode is set.
            this.AddSettingDefinition(new SettingDefinition(c_JurisUsername, typeof(string), false, SettingScope.Module, c_DefaultJurisUsername));
            this.AddSettingDefinition(new SettingDefinition(c_JurisPassword, typeof(string), true, SettingScope.Module, c_DefaultJurisPassword));
        }
        
        /// <summary>
        /// This settings version encryptor implementation
        /// The encryptor must be recreated each time since the settings module in defined subsequently
        /// </summary>
        /// <param name="keyPassword"></param>
        /// <returns></returns>
        protected override OBVATO.Utilities.Encryptor CreateEncryptor(string keyPassword)
        {
            // The encryptor is built once and cached. Later calls ignore a different keyPassword.
            if (m_encryptor == null)
            {
                //1.0 version of encryptor
                
                byte[] initializationVector = this.ComputeInitializationVector("OBVATO.RENBEDOR.RENBEDORSettings1_0");
                byte[] key = Encryptor.GenerateKey(keyPassword, initializationVector);
                m_encryptor = new OBVATO.Utilities.Encryptor(key, initializationVector);
            }
            return m_encryptor;
        }

        /// <summary>
        /// ISettingsHandler implementation
        /// </summary>
        /// <param name="module"></param>
        /// <param name="settingsVersion"></param>
        /// <returns></returns>
        public static bool CanHandle(Module module, Version settingsVersion)
        {
            bool canHandle = false;

            //need to handle the version here
            if (module.Name.Equals("RENBEDOR") && settingsVersion.ToString().Equals(c_version))
            {
                canHandle = true;
            }
            return canHandle;
        }
    }
}
