/*
 * Declares the settings the Soquij module uses at settings version 1.0, each with its key, value
 * type, a flag, scope and default, and overrides CreateEncryptor to supply an encryptor. CanHandle
 * lets callers choose this handler only for that module name and version. The encryptor is built
 * once from the key password and a fixed initialization-vector seed, then cached for the object's
 * life.
 */
using OBVATO.Core.DataObjects;

using System;

namespace OBVATO.Core.SOQUIJ
{
    public class SOQUIJSettings1_0 : SOQUIJSettings, ISettingsHandler
    {
        /// <summary>
        /// These strings are the setting keys passed to SettingDefinition below, public so other
        /// code can read the same settings by key; constant names and key text do not always match,
        /// as with c_SupportedSOQUIBrataBex.
        /// </summary>
        public const string c_IsStageMode = "SOQUIJIsStageMode";
        public const string c_SupportedSOQUIBrataBex = "SOQUIJSupportedVersion";
        public const string c_version = "1.0";
        public const string c_userName = "SOQUIJUserName";
        public const string c_passwordName = "SOQUIJPassword";
        public const string c_importStatementStartDate = "SOQUIJImportStatementStartDate";
        public const string c_organismID = "SOQUIJOrganismID";
        public const string c_loginServiceUrl = "SOQUIJLoginServiceUrl";
        public const string c_getConsultationServiceUrl = "SOQUIJConsultationServiceUrl";
        public const string c_getVersionServiceUrl = "SOQUIBrataBexServiceUrl";
        public const string c_employeesToImport = "SOQUIJEmployeesToImport";
        public const string c_plumitifMunicipalServiceUrl = "SOQUIJPlumitifMunicipalServiceUrl";
        public const string c_plumitifProvincialServiceUrl = "SOQUIJPlumitifProvincialServiceUrl";
        public const string c_soquijLogins = "SOQUIJLogins";
        public const string c_soquijAuthToken = "SOQUIJAuthToken";
        public const string c_soquijAuthTokenCreatedOn = "SOQUIJAuthTokenCreatedOn";
        public const string c_soquijAuthTokenLastAccess = "SOQUIJAuthTokenLastAccess";
        public const string c_soquijNavToken = "SOQUIJNavToken";
        public const string c_soquijFirstSectionUrl = "SOQUIJFirstSectionURL";
        public const string c_soquijLastSectionUrl = "SOQUIJLastSectionURL";
        public const string c_soquijOperationMessageUrl = "SOQUIJOperationMessageURL";

        /// <summary>
        /// Private defaults used only for the first and last section URL settings.
        /// </summary>
        private const string c_firstSectionUrl = "https://soquij.qc.ca/a/ContenuRte/fr/zone/fixe_60-fenmero-acces-abonnes/";
        private const string c_lastSectionUrl = "https://soquij.qc.ca/a/ContenuRte/fr/zone/fixe_60-1-fenmero-acces-non-abonne/";

        public const string c_operationMessageUrl = " https://soquij.qc.ca/a/rss/fr/messagesoperationnels/";

        public const string c_OldOperationMessageUrl = "http://soquij.qc.ca/fr/composante/zone/1";

        /// <summary>
        /// Created on the first CreateEncryptor call; later calls return this same instance
        /// whatever keyPassword they pass.
        /// </summary>
        private OBVATO.Utilities.Encryptor m_encryptor;

        /// <summary>
        /// The base constructor runs first with the module, version, key password and optional
        /// context, then each definition is registered; User scope is used for credentials, import
        /// date and token data, Module scope for endpoints and module-wide values.
        /// </summary>
        public SOQUIJSettings1_0(Module module, Version version, string keyPassword, Context context = null)
            : base(module, version, keyPassword, context)
        {
            // The supported-version setting defaults to c_version, so it starts equal to the
            // settings version this class handles.
            AddSettingDefinition(new SettingDefinition(c_SupportedSOQUIBrataBex, typeof(string), false, SettingScope.Module, c_version));
            AddSettingDefinition(new SettingDefinition(c_userName, typeof(string), false, SettingScope.User, null));
            // The third argument is true only for the password, organism ID, auth token and nav
            // token definitions.
            AddSettingDefinition(new SettingDefinition(c_passwordName, typeof(string), true, SettingScope.User, null));
            AddSettingDefinition(new SettingDefinition(c_importStatementStartDate, typeof(DateTime), false, SettingScope.User, null));
            AddSettingDefinition(new SettingDefinition(c_organismID, typeof(string), true, SettingScope.Module, "YOUR_ORGANISM_ID"));
            AddSettingDefinition(new SettingDefinition(c_loginServiceUrl, typeof(string), false, SettingScope.Module, "https://api-aristote.soquij.qc.ca"));
            AddSettingDefinition(new SettingDefinition(c_getConsultationServiceUrl, typeof(string), false, SettingScope.Module, "https://soquij.qc.ca/identification/4789552Asdc1453/5997fd5f1a514d1b8847d2c228d59c3d.asmx"));
            AddSettingDefinition(new SettingDefinition(c_getVersionServiceUrl, typeof(string), false, SettingScope.Module, "http://soquij.qc.ca/identification/4789552Asdc1453/version.asmx"));
            AddSettingDefinition(new SettingDefinition(c_plumitifMunicipalServiceUrl, typeof(string), false, SettingScope.Module, "https://soquij.qc.ca/swPlumitifs/V4/Municipaux/DossierMunicipaux"));
            AddSettingDefinition(new SettingDefinition(c_plumitifProvincialServiceUrl, typeof(string), false, SettingScope.Module, "https://soquij.qc.ca/swPlumitifs/v4"));
            // Defaults to false, boxed as a bool to match the declared type.
            AddSettingDefinition(new SettingDefinition(c_IsStageMode, typeof(bool), false, SettingScope.Module, false));
            // Holds login data as a BaseMetaData value with no default.
            AddSettingDefinition(new SettingDefinition(c_soquijLogins, typeof(BaseMetaData), false, SettingScope.Module, null));
            AddSettingDefinition(new SettingDefinition(c_soquijFirstSectionUrl, typeof(string), false, SettingScope.Module, c_firstSectionUrl));
            AddSettingDefinition(new SettingDefinition(c_soquijLastSectionUrl, typeof(string), false, SettingScope.Module, c_lastSectionUrl));
            AddSettingDefinition(new SettingDefinition(c_soquijOperationMessageUrl, typeof(string), false, SettingScope.Module, c_operationMessageUrl));
            AddSettingDefinition(new SettingDefinition(c_soquijAuthToken, typeof(string), true, SettingScope.User, null));
            // Token creation and last-access times are DateTime settings that start with no value.
            AddSettingDefinition(new SettingDefinition(c_soquijAuthTokenCreatedOn, typeof(DateTime), false, SettingScope.User, null));
            AddSettingDefinition(new SettingDefinition(c_soquijAuthTokenLastAccess, typeof(DateTime), false, SettingScope.User, null));
            AddSettingDefinition(new SettingDefinition(c_soquijNavToken, typeof(string), true, SettingScope.User, null));
        }

        protected override OBVATO.Utilities.Encryptor CreateEncryptor(string keyPassword)
        {
            if (m_encryptor == null)
            {
                // A fixed literal seeds the initialization vector, so the key input stays the same
                // even if the class is renamed or moved.
                var initializationVector = ComputeInitializationVector("OBVATO.Core.SOQUIJ.SOQUIJSettings1_0");
                var key = OBVATO.Utilities.Encryptor.GenerateKey(keyPassword, initializationVector);
                m_encryptor = new OBVATO.Utilities.Encryptor(key, initializationVector);
            }
            return m_encryptor;
        }

        /// <summary>
        /// Matching is exact and case-sensitive on both parts: module Soquij with a Version built
        /// as 1.0 passes, but Version 1.0.0 gives the string 1.0.0 and is rejected.
        /// </summary>
        public static bool CanHandle(Module module, Version settingsVersion)
        {
            bool canHandle = false;
            if (module.Name.Equals("Soquij") && settingsVersion.ToString().Equals(c_version))
            {
                canHandle = true;
            }
            return canHandle;
        }
    }
}
