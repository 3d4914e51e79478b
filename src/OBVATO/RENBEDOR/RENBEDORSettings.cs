namespace OBVATO.RENBEDOR
{
    using OBVATO.Core.DataObjects;
    using OBVATO.Utilities;
    using System;

    /// <summary>
    /// Base settings type for the RENBEDOR module. It has no encryptor, so versioned subclasses must
    /// supply one.
    /// </summary>
    public class RENBEDORSettings : Settings
    {
        public RENBEDORSettings(Module module, Version version, string keyPassword, Context context = null)
            : base(module, version, keyPassword, context)
        {
        }

        protected override OBVATO.Utilities.Encryptor CreateEncryptor(string keyPassword)
        {
            return null;
        }
        
    }
}
