/*
 * Version 1.2 of the licensing settings adds Local entries for the registered client number,
 * client access, the service address and the product key. The service address and the product key
 * are registered with built-in defaults.
 */
using System;

using OBVATO.Core.DataObjects;
using OBVATO.Utilities;

namespace OBVATO.Licensing
{
  public class LicensingSettings1_2 : LicensingSettings1_1, ISettingsHandler
  {
    private const string c_version = "1.2";
    public const string c_LicensingRegClientNo = "LICRegClientNo";                  // Local
    public const string c_LicensingRegClientAccess = "LICRegClientAccess";          // Local
    public const string c_LicensingSvcUrl = "LicSvcUrl";
    public const string c_LicensingProductKey = "LicProductKey";
    /// <summary>
    /// Private default for the service address definition, so callers outside this class read the
    /// setting instead of this field.
    /// </summary>
    private static readonly string c_DefaultLicensingSvcUrl = "https://api.vendor.example/je/LicensingServices/Licensing.svc";
    public const string c_DefaultProductKey = "JUEV";          // Local des settings == en dur dans le code C# (pas de gestion en global uniquement au BRIVOVO ou produit par produit)

    private Encryptor m_encryptor;

    public LicensingSettings1_2(Module module, Version version, string keyPassword, Context context = null)
      : base(module, version, keyPassword, context)
    {
      AddSettingDefinition(new SettingDefinition(c_LicensingRegClientNo, typeof(string),
        false, SettingScope.Local, null));
      // Client access is registered with the third argument true, like the cache entries in 1.0,
      // while the client number is registered with false.
      AddSettingDefinition(new SettingDefinition(c_LicensingRegClientAccess, typeof(string),
        true, SettingScope.Local, null));
      AddSettingDefinition(new SettingDefinition(c_LicensingSvcUrl, typeof(string),
        false, SettingScope.Local,
        c_DefaultLicensingSvcUrl));
      AddSettingDefinition(new SettingDefinition(c_LicensingProductKey, typeof(string),
        false, SettingScope.Local, c_DefaultProductKey));
    }

    /// <summary>
    /// Can this module handle the specified settings version?
    /// </summary>
    /// <param name="module">Module</param>
    /// <param name="settingsVersion">Settings version</param>
    /// <returns>True if the module handles the specified version, false otherwise</returns>
    public static bool CanHandle(Module module, Version settingsVersion)
    {
      bool canHandle = false;
      if (module.Name.Equals("Licensing") && settingsVersion.ToString().Equals(LicensingSettings1_2.c_version))
      {
        canHandle = true;
      }
      return canHandle;
    }

    protected override Encryptor CreateEncryptor(string keyPassword)
    {
      if (m_encryptor == null)
      {
        // As in the other versions, the IV comes from the LicensingSettings1_0 type name, not this
        // one, which keeps the GenerateKey inputs the same across versions.
        byte[] iv = ComputeInitializationVector(typeof(LicensingSettings1_0).ToString());
        byte[] key = Encryptor.GenerateKey(keyPassword, iv);
        m_encryptor = new Encryptor(key, iv);
      }
      return m_encryptor;
    }
  }
}
