using OBVATO.Core.DataObjects;
using OBVATO.Utilities;

using System;

namespace OBVATO.Consigno
{
    /// <summary>
    /// Base class for <see cref="Settings" /> derived classes representing the
    /// Consigno settings.
    /// </summary>
    public class ConsignoSettings : Settings
    {
        public ConsignoSettings(Module module, Version version, string keyPassword, Context context = null)
            : base(module, version, keyPassword, context)
        {
        }

        /// <summary>
        /// Returning null means this base class has no encryptor; the versioned subclass supplies
        /// one.
        /// </summary>
        protected override Encryptor CreateEncryptor(string keyPassword)
        {
            return null;
        }
    }
}
