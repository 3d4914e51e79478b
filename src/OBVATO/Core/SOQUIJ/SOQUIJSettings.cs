/*
 * Module settings built exactly like the base Settings, except that the encryptor factory returns
 * null, so no encryptor is made from the key password.
 */
using OBVATO.Core.DataObjects;

using System;

namespace OBVATO.Core.SOQUIJ
{
    public class SOQUIJSettings : OBVATO.Core.DataObjects.Settings
    {
        public SOQUIJSettings(Module module, Version version, string keyPassword, Context context = null)
            : base(module, version, keyPassword, context)
        {
        }

        protected override OBVATO.Utilities.Encryptor CreateEncryptor(string keyPassword)
        {
            return null;
        }
    }
}
