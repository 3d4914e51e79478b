/*
 * Base settings type of the CAIJ module: it passes its arguments to Settings unchanged and
 * overrides only the encryptor factory, which supplies none.
 */
using System;
using OBVATO.Utilities;
using OBVATO.Core.DataObjects;

namespace OBVATO.Core.CAIJ
{
    /// <summary>
    /// Settings of the CAIJ module, stored without encryption.
    /// </summary>
    public class CAIJSettings : Settings
    {
        public CAIJSettings(Module module, Version version, string keyPassword, Context context = null)
            : base(module, version, keyPassword, context)
        {
        }

        protected override Encryptor CreateEncryptor(string keyPassword)
        {
            // The key password is ignored here, since no encryptor is built from it.
            return null;
        }
    }
}
