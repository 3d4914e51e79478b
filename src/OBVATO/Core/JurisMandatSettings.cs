using System;
using OBVATO.Utilities;
using OBVATO.Core.DataObjects;

namespace OBVATO.Core
{
    /// <summary>
    /// Settings of the JurisMandat module, stored without encryption.
    /// </summary>
    public class JurisMandatSettings : Settings
    {
        #region constructor

        public JurisMandatSettings(Module module, Version version, string keyPassword, Context context = null)
            : base(module, version, keyPassword, context)
        {
        }

        #endregion constructor

        #region smart classes

        /// <summary>
        /// Provides the encryptor for the settings. These settings are not encrypted.
        /// </summary>
        /// <param name="keyPassword">A password used to encrypt the key to encrypt the settings.</param>
        /// <returns>Always returns null.</returns>
        protected override Encryptor CreateEncryptor(string keyPassword)
        {
            // Returning null means no encryptor is used, so the key password has no effect.
            return null;
        }

        #endregion smart classes
    }
}
