/*
 * Settings base for the SYRANOR module that passes its constructor arguments straight to the
 * framework Settings class and supplies no encryptor; REQSettings1_0 overrides CreateEncryptor
 * with one.
 */
using System;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;

namespace OBVATO.SYRANOR
{
    public class REQSettings : OBVATO.Core.DataObjects.Settings
    {
        public REQSettings(Module module, Version version, string keyPassword, Context context = null)
            : base(module, version, keyPassword, context)
        { }

        protected override Encryptor CreateEncryptor(string keyPassword)
        {
            return null;
        }
    }
}
