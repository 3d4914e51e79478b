using System;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;

namespace OBVATO.Core
{
    /// <summary>
    /// Settings of the core modules; the values defined as encrypted are encrypted with a key made
    /// from the module's key password.
    /// </summary>
    public class CoreSettings : Settings
    {
        private Encryptor m_encryptor;

        public CoreSettings(Module module, Version version, string keyPassword, Context context = null)
            : base(module, version, keyPassword, context)
        {
        }

        protected override Encryptor CreateEncryptor(string keyPassword)
        {
            if (string.IsNullOrEmpty(keyPassword))
                return null;

            if (m_encryptor == null)
            {
                byte[] iv = ComputeInitializationVector(typeof(CoreSettings).ToString());
                byte[] key = Encryptor.GenerateKey(keyPassword, iv);
                m_encryptor = new Encryptor(key, iv);
            }
            return m_encryptor;
        }
    }
}
