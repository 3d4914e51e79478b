/*
 * Supplies the Settings subclass for this module: it passes its arguments to the base unchanged
 * and overrides encryptor creation to return null for any key password.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;
using System;

using OBVATO.Core;

namespace OBVATO.Core.BusinessConnect
{
    public class BusinessConnectSettings : OBVATO.Core.DataObjects.Settings
    {
        public BusinessConnectSettings(Module module, Version version, String keyPassword, Context context = null)
            : base(module, version, keyPassword, context)
        {
        }

        protected override Encryptor CreateEncryptor(String keyPassword)
        {
            return null;
        }
    }
}
