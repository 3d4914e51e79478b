/*
 * Handles version 1.6 of the Licensing module's settings. It extends the 1.5 handler with an
 * access-type cache, its timestamp and an expiration delay defaulting to 240. Version detection
 * and lazy encryptor creation follow the 1.5 pattern.
 */
using System;
using System.Security.Cryptography;

using OBVATO.Core;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;

namespace OBVATO.Licensing
{
    public class LicensingSettings1_6 : LicensingSettings1_5, ISettingsHandler
	{
        private const string c_version = "1.6";
		public const string c_AccessTypeCache = "LICAccessTypesCache";
		public const string c_AccessTypeCacheTimestamp = "LICAccessTypeCacheTimestamp";
        public const string c_AccessTypeCacheExpirationDelay = "LICAccessTypeCacheExiprationTime";
        public const int c_DefaultAccessTypeCacheExpirationDelay = 240;

        /// <summary>
        /// The 1.5 field of the same name is private, so this class caches its own encryptor
        /// separately.
        /// </summary>
        private Encryptor m_encryptor = null;

        public LicensingSettings1_6(Module module, Version version, string keyPassword, Context context = null) : base(module, version, keyPassword, context)
		{
			AddSettingDefinition(new SettingDefinition(c_AccessTypeCache, typeof(BaseMetaData), false));
			AddSettingDefinition(new SettingDefinition(c_AccessTypeCacheTimestamp, typeof(DateTime), false));
            AddSettingDefinition(new SettingDefinition(c_AccessTypeCacheExpirationDelay, typeof(Int32), false, SettingScope.Module, c_DefaultAccessTypeCacheExpirationDelay));
		}
				
		public static bool CanHandle(OBVATO.Core.DataObjects.Module module, Version settingsVersion)
		{
			if (module.Name.Equals("Licensing") && settingsVersion.ToString().Equals(c_version))
				return true;

			return false;			
		}

        protected override Encryptor CreateEncryptor(string keyPassword)
        {
            if (m_encryptor == null)
            {
                // The same 1.0 name string as in the 1.5 handler, so both derive an identical IV
                // and key from one password.
                byte[] iv = ComputeInitializationVector("OBVATO.Licensing.LicensingSettings1_0");
                byte[] key = Encryptor.GenerateKey(keyPassword, iv);

                m_encryptor = new Encryptor(key, iv);
            }
            return m_encryptor;
        }
    }
}
