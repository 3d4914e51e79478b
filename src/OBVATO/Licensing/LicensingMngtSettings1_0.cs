/*
 * Defines version 1.0 of the licensing module settings: two system-scope string settings holding
 * the licensing and login service URLs. Their defaults combine the product's domain name with a
 * fixed host prefix and service path. CanHandle lets the settings framework pick this class for
 * the licensing module at version 1.0. CreateEncryptor replaces the base class's null encryptor
 * with one built from the key password.
 */
using OBVATO.Core;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;
using OBVATO.Utilities.Helpers;
using System;

namespace OBVATO.Licensing
{
    public class LicensingMngtSettings1_0 : LicensingMngtSettings, ISettingsHandler
    {
        public const string c_version = "1.0";

        public const string c_LicensingMgntSvcUrl = "LicMgntSvcUrl";
        public const string c_LogingMgntSvcUrl = "LoginMgntSvcUrl";
        private static readonly string c_DefaultLicensingMgntSvcUrl = $"https://licence.{Singleton<ProductID>.Instance.DomainName()}/LicensingServices/LicensingManagement.svc";
        private static readonly string c_DefaultLogingMgntSvcUrl = $"https://licence.{Singleton<ProductID>.Instance.DomainName()}/LicensingServices/Login.svc";

        public LicensingMngtSettings1_0(Module module, Version version, string keyPassword, Context context = null)
            : base(module, version, keyPassword, context)
        {
            // Fill the setting definitions
            AddSettingDefinition(new SettingDefinition(c_LicensingMgntSvcUrl, typeof(string), false, SettingScope.SystemSetting, c_DefaultLicensingMgntSvcUrl));
            AddSettingDefinition(new SettingDefinition(c_LogingMgntSvcUrl, typeof(string), false, SettingScope.SystemSetting, c_DefaultLogingMgntSvcUrl));
        }

        /// <summary>
        /// Matches on the module name and on the version's string form. Version("1.0") matches, but
        /// Version("1.0.0") prints as "1.0.0" and does not.
        /// </summary>
        public static bool CanHandle(Module module, Version settingsVersion)
        {
            bool stupport = false;
            if (module.Name.Equals(LicensingMngtModule.c_ModuleName)
                && settingsVersion.ToString().Equals(LicensingMngtSettings1_0.c_version))
            {
                stupport = true;
            }
            return stupport;
        }

        protected override Encryptor CreateEncryptor(string keyPassword)
        {
            // Built on the first call and reused after that. The initialization vector comes from
            // the fixed class-name string, and the key from keyPassword with that vector. A later
            // call with a different password still returns the first encryptor.
            if (m_encryptor == null)
            {
                byte[] vector = ComputeInitializationVector("OBVATO.Licensing.LicensingMngtSettings1_0");
                byte[] key = Encryptor.GenerateKey(keyPassword, vector);
                m_encryptor = new Encryptor(key, vector);
            }
            return m_encryptor;
        }

        private Encryptor m_encryptor;
    }
}
