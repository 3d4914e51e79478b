/*
 * Handles version 1.5 of the Licensing module's settings. It extends the 1.4 handler with three
 * string settings for downloaded templates and an integer keep-alive ping setting that defaults to
 * 60. CanHandle lets a caller choose this handler by module name and version text. CreateEncryptor
 * builds one encryptor on first call and returns that same instance afterwards.
 */
using System;
using System.Security.Cryptography;

using OBVATO.Core.DataObjects;
using OBVATO.Utilities;

namespace OBVATO.Licensing
{
    public class LicensingSettings1_5 : LicensingSettings1_4, ISettingsHandler
	{
        private const string c_version="1.5";

        public const string c_DownloadedDocTemplate = "LICDownloadedDocTemplate";
		public const string c_DownloadedActivityTemplate = "LICDownloadedActivityTemplate";
        public const string c_DownloadedReportTemplate = "LICDownloadedReportTemplate";
        public const string c_KeepSessionAlivePing = "LICKeepSessionAlivePing";
        public const int c_DefaultKeepSessionAlivePing = 60;

        private Encryptor m_encryptor = null;

		public LicensingSettings1_5(Module module, Version version, string keyPassword, Context context = null) : base(module, version, keyPassword, context)
		{
			AddSettingDefinition(new SettingDefinition(c_DownloadedDocTemplate, typeof(string), false));
			AddSettingDefinition(new SettingDefinition(c_DownloadedActivityTemplate, typeof(string), false));
			AddSettingDefinition(new SettingDefinition(c_DownloadedReportTemplate, typeof(string), false));
            AddSettingDefinition(new SettingDefinition(c_KeepSessionAlivePing, typeof(Int32), false, SettingScope.Module, c_DefaultKeepSessionAlivePing));
        }
				
		public static bool CanHandle(OBVATO.Core.DataObjects.Module module, Version settingsVersion)
		{
			// The version text must equal "1.5" exactly: new Version(1, 5) passes, while Version
			// "1.5.0" gives "1.5.0" from ToString and is rejected.
			if (module.Name.Equals("Licensing") && settingsVersion.ToString().Equals(c_version))
				return true;

			return false;			
		}

        protected override Encryptor CreateEncryptor(string keyPassword)
        {
            if (m_encryptor == null)
            {
                // The IV comes from the fixed 1.0 name string, the same one the 1.6 handler uses,
                // so a given password yields the same key and IV in both.
                byte[] iv = ComputeInitializationVector("OBVATO.Licensing.LicensingSettings1_0");
                byte[] key = Encryptor.GenerateKey(keyPassword, iv);

                m_encryptor = new Encryptor(key, iv);
            }
            return m_encryptor;
        }
    }
}
