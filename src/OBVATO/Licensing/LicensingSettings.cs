/*
 * Base settings class for the licensing module. Returning null from CreateEncryptor means this
 * class supplies no encryptor, and each versioned subclass overrides it to build its own.
 */
using System;
using System.Security.Cryptography;
using System.ServiceModel;
using System.Runtime.Serialization.Json;

using OBVATO.Core.DataObjects;
using OBVATO.Utilities;

namespace OBVATO.Licensing
{
  /// <summary>
  /// Settings wrapper class (data source = SQLSettingsHandler)
  /// </summary>
  public class LicensingSettings : Settings
  {
    public LicensingSettings(Module module, Version version, string keyPassword, Context context = null)
      : base(module, version, keyPassword, context)
    {
    }

    protected override Encryptor CreateEncryptor(string keyPassword)
    {
      return null;
    }

  }
}
