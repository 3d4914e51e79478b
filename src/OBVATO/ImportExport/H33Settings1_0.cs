using System;

using OBVATO.Core;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Startup;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.Processing;
using OBVATO.Core.Security;

using OBVATO.Classes;

using OBVATO.Utilities;

namespace OBVATO.ImportExport
{
    /// <summary>
    /// Version 1.0 of the settings. User and secret are registered with the third argument set to
    /// true; the enabled flag and the host have it set to false.
    /// </summary>
    public class H33Settings1_0 : H33Settings, ISettingsHandler
    {
        /// <summary>
        /// Current settings version.
        /// </summary>
        public const string c_version = "1.0";
        /// <summary>
        /// Setting - h33 Is Enabled
        /// </summary>
        public const string c_H33IsEnabled = "H33IsEnabled";
		/// <summary>
		/// Setting - h33 User
		/// </summary>
		public const string c_H33User = "H33User";
		/// <summary>
		/// Setting - h33 Secret
		/// </summary>
		public const string c_H33Secret = "H33Secret";
		/// <summary>
		/// Setting - h33 Host
		/// </summary>
		public const string c_H33Host = "H33Host";

        /// <summary>
        /// Cypto object.
        /// </summary>
        private Encryptor m_encryptor = null;

        /// <summary>
        /// H33 module settings constructor.
        /// </summary>
        /// <param name="module">Module.</param>
        /// <param name="version">Settings version.</param>
        /// <param name="keyPassword">The cryppto password.</param>
        /// <param name="context">Context.</param>
        public H33Settings1_0(Module module, Version version, String keyPassword, Context context = null)
            : base(module, version, keyPassword, context)
        {
            AddSettingDefinition(new SettingDefinition(c_H33IsEnabled, typeof(bool), false));
			AddSettingDefinition(new SettingDefinition(c_H33User, typeof(string), true));
			AddSettingDefinition(new SettingDefinition(c_H33Secret, typeof(string), true));
			AddSettingDefinition(new SettingDefinition(c_H33Host, typeof(string), false));
        }

        /// <summary>
        /// Checks if this handler can handle the specified settings of
        /// the specified module.
        /// </summary>
        /// <param name="module">The module.</param>
        /// <param name="settingsVersion">The module settings version.</param>
        public static bool CanHandle(Module module, Version settingsVersion)
        {
            bool canHandle = false;
            if (module.Name.Equals(H33Module.c_ModuleName) &&
                settingsVersion.ToString().Equals(c_version))
            {
                canHandle = true;
            }

            return canHandle;
        }

		/// <summary>
		/// Creates the settings encryptor.
		/// </summary>
		/// <param name="keyPassword">The cryppto password.</param>
		/// <returns>Settings encryptor.</returns>
		protected override Encryptor CreateEncryptor(String keyPassword)
		{
			// The encryptor is built once and reused. After the first call, the keyPassword passed
			// to later calls is ignored.
			if (m_encryptor == null)
			{
				// The initialization vector comes from this fixed string. Changing the string
				// would change the key as well, and settings stored earlier could then no longer
				// be decrypted.
				Byte[] iv = ComputeInitializationVector("OBVATO.Licensing.LicensingSettings1_0");
				Byte[] key = Encryptor.GenerateKey(keyPassword, iv);
				m_encryptor = new Encryptor(key, iv);
			}
			return m_encryptor;
		}
    }
}
