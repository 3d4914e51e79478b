using OBVATO.Core.DataObjects;
using OBVATO.Utilities;
using System;

namespace OBVATO.Licensing
{
    /// <summary>
    /// A class to configure and retrieve licensing module settings.
    /// </summary>
    public class LicensingMngtSettings : Settings
    {
        public LicensingMngtSettings(Module module, Version version, string keyPassword, Context context = null)
            : base(module, version, keyPassword, context)
        {
        }

        /// <summary>
        /// The base settings store values unencrypted; the versioned subclass supplies the
        /// encryptor.
        /// </summary>
        protected override Encryptor CreateEncryptor(string keyPassword)
        {  // No encrytion
            return null;
        }
    }
}
