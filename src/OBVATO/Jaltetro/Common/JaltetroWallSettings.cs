using System;
using OBVATO.Utilities;
using OBVATO.Core;
using OBVATO.Core.DataObjects;

namespace OBVATO.Jaltetro.Common
{
    /// <summary>
    /// The settings for this module are stored without encryption.
    /// </summary>
    public class JaltetroWallSettings : Settings
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public JaltetroWallSettings(Module module, Version version, string keyPassword, Context context = null)
            : base(module, version, keyPassword, context) { }

        /// <summary>
        /// Create the encryptor used to encrypt/decrypt settings data
        /// </summary>
        /// <param name="keyPassword">Key password for setting data</param>
        /// <returns>Encrytor instance</returns>
        protected override Encryptor CreateEncryptor(string keyPassword)
        {
            // Returning null means no encryptor is used, so the key password has no effect here.
            return null;
        }
    }
}
