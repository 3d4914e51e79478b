/*
 * Abstract Settings base for entity modules whose CreateEncryptor returns no encryptor, whatever
 * key password it is given.
 */
using OBVATO.Utilities;
using System;

namespace OBVATO.Core.DataObjects
{
    public abstract class EntitiesSettings : Settings
    {
        public EntitiesSettings(Module module, System.Version version, string keyPassword, Context context = null) :
            base(module, version, keyPassword, context)
        {
        }

        protected override Encryptor CreateEncryptor(string keyPassword)
        {
            return null;
        }
    }
}
