/*
 * Supplies the encryptor for the conflict module's settings. It is built once per instance from
 * the key password and an initialization vector derived from this class's full type name.
 */
using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using System;

namespace OBVATO.ConflictModule
{
    public class ConflictSettings : Settings
    {
        private Encryptor m_encryptor;


        public ConflictSettings(Module module, Version version, string keyPassword, Context context = null)
            : base(module, version, keyPassword, context)
        {

        }

        /// <summary>
        /// Creates the encryptor for the settings from the given key, once
        /// </summary>
        /// <param name="keyPassword">The key</param>
        protected override Encryptor CreateEncryptor(string keyPassword)
        {
            // Cached after the first call, so a later call with a different keyPassword still
            // returns the first encryptor.
            if (m_encryptor == null)
            {
                // Uses typeof(ConflictSettings), not the runtime type, so every subclass gets the
                // same vector.
                var vInit = ComputeInitializationVector(typeof(ConflictSettings).FullName); 
                var key = Encryptor.GenerateKey(keyPassword, vInit);
                m_encryptor = new Encryptor(key, vInit);
            }

            return m_encryptor;
        }



    }
}
