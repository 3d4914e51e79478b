/*
 * Defines version 1.0 of the Consigno settings, registering each setting name that ConsignoModule
 * reads and writes with its type, scope and default. Global settings hold the host, tenant id, API
 * key, secret and a business-account flag. User-scoped settings hold the login-as-user flag, user
 * name and password, once for the base account and again for the Notaire account. CreateEncryptor
 * builds a single Encryptor from the key password and a vector derived from this type's full name,
 * then reuses it. CanHandle accepts only the Consigno module at version 1.0.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;
using System;

namespace OBVATO.Consigno
{
    /// <summary>
    /// Consigno settings definition version 1.0.
    /// </summary>
    public class ConsignoSettings1_0 : ConsignoSettings, ISettingsHandler
    {
        #region Variables

        /// <summary>
        /// Compared with the text of Version.ToString in CanHandle: a Version built from "1.0"
        /// prints "1.0", while one built from "1.0.0" prints "1.0.0" and does not match.
        /// </summary>
        public const string c_version = "1.0";

        public const string c_ConsignoAPIHostName = "ConsignoAPIHostName";
        public const string c_ConsignoAPIKey = "ConsignoAPIKey";
        public const string c_ConsignoIsBusinessAccount = "ConsignoIsBusinessAccount";
        public const string c_ConsignoAPISecret = "ConsignoAPISecret";
        public const string c_ConsignoAPILoginAsUser = "ConsignoAPILoginAsUser";
        /// <summary>
        /// The key text includes API even though the constant's name does not;
        /// ConsignoModule.TenantId reads and writes this same text.
        /// </summary>
        public const string c_ConsignoTenantId = "ConsignoAPITenantId";
        public const string c_ConsignoAPIUserName = "ConsignoAPIUserName";
        public const string c_ConsignoAPIUserPassword = "ConsignoAPIUserPassword";

        public const string c_ConsignoNotaireAPIHostName = "ConsignoNotaireAPIHostName";
        public const string c_ConsignoNotaireAPIKey = "ConsignoNotaireAPIKey";       
        public const string c_ConsignoNotaireAPISecret = "ConsignoNotaireAPISecret";
        public const string c_ConsignoNotaireAPILoginAsUser = "ConsignoNotaireAPILoginAsUser";
        public const string c_ConsignoNotaireAPIUserName = "ConsignoNotaireAPIUserName";
        public const string c_ConsignoNotaireAPIUserPassword = "ConsignoNotaireAPIUserPassword";
        #endregion

        public ConsignoSettings1_0(Module module, Version version, string keyPassword, Context context = null)
            : base(module, version, keyPassword, context)
        {
            // Consigno dedicated account settings
            AddSettingDefinition(new SettingDefinition(c_ConsignoAPIHostName, typeof(string), false, SettingScope.Global, null));
            AddSettingDefinition(new SettingDefinition(c_ConsignoTenantId, typeof(string), false, SettingScope.Global, null));           
            AddSettingDefinition(new SettingDefinition(c_ConsignoAPIKey, typeof(string), true, SettingScope.Global, null));            
            AddSettingDefinition(new SettingDefinition(c_ConsignoAPISecret, typeof(string), true, SettingScope.Global, null));
            // Login-as-user flags default to false for each user, while every other setting here
            // defaults to null.
            AddSettingDefinition(new SettingDefinition(c_ConsignoAPILoginAsUser, typeof(bool), false, SettingScope.User, false));
            AddSettingDefinition(new SettingDefinition(c_ConsignoAPIUserName, typeof(string), true, SettingScope.User, null));
            AddSettingDefinition(new SettingDefinition(c_ConsignoAPIUserPassword, typeof(string), true, SettingScope.User, null));
            AddSettingDefinition(new SettingDefinition(c_ConsignoIsBusinessAccount, typeof(bool), false, SettingScope.Global, null));

            // ConsignoNotaire dedicated account settings
            AddSettingDefinition(new SettingDefinition(c_ConsignoNotaireAPIHostName, typeof(string), false, SettingScope.Global, null));
            AddSettingDefinition(new SettingDefinition(c_ConsignoNotaireAPIKey, typeof(string), true, SettingScope.Global, null));
            AddSettingDefinition(new SettingDefinition(c_ConsignoNotaireAPISecret, typeof(string), true, SettingScope.Global, null));
            AddSettingDefinition(new SettingDefinition(c_ConsignoNotaireAPILoginAsUser, typeof(bool), false, SettingScope.User, false));
            AddSettingDefinition(new SettingDefinition(c_ConsignoNotaireAPIUserName, typeof(string), true, SettingScope.User, null));
            AddSettingDefinition(new SettingDefinition(c_ConsignoNotaireAPIUserPassword, typeof(string), true, SettingScope.User, null));
        }

        #region Settings override

        private Encryptor m_encryptor;
        protected override Encryptor CreateEncryptor(string keyPassword)
        {
            // The encryptor is created once per instance, so later calls reuse it and ignore any
            // different keyPassword passed to them.
            if (m_encryptor is null)
            {
                // The vector depends only on this type's full name, so renaming or moving the
                // class changes both the vector and the key derived from it.
                byte[] initVector = ComputeInitializationVector(typeof(ConsignoSettings1_0).FullName);
                byte[] key = Encryptor.GenerateKey(keyPassword, initVector);

                m_encryptor = new Encryptor(key, initVector);
            }

            return m_encryptor;
        }
        #endregion

        #region ISettingsHandler implementation

        /// <summary>
        /// Returns true only for a module named Consigno whose settings version prints "1.0". For
        /// example, Version 1.0 gives true, but Version 1.0.0 gives false because its text differs.
        /// </summary>
        public static bool CanHandle(Module module, Version settingsVersion)
        {
            bool result = false;
            if (module.Name.Equals("Consigno")
                && settingsVersion.ToString().Equals(c_version))
            {
                result = true;
            }

            return result;
        }

        #endregion

    }
}
