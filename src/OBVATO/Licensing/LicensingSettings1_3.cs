/*
 * Version 1.3 of the licensing settings adds a single Local session-expiration entry, stored as a
 * string, on top of everything that 1.0 to 1.2 register.
 */
using System;

using OBVATO.Core.DataObjects;
using OBVATO.Utilities;

namespace OBVATO.Licensing
{
  public class LicensingSettings1_3 : LicensingSettings1_2, ISettingsHandler
  {
    /// <summary>
    /// Hides the inherited constant, so CanHandle below matches only "1.3".
    /// </summary>
    private const string c_version = "1.3";
    public const string c_LicensingSessionExpiration = "LICSessionExpiration";  // Local

    private Encryptor m_encryptor;

    public LicensingSettings1_3(Module module, Version version, string keyPassword, Context context = null)
      : base(module, version, keyPassword, context)
    {
      AddSettingDefinition(new SettingDefinition(c_LicensingSessionExpiration, typeof(string),
        true, SettingScope.Local, null));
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
      if (module.Name.Equals("Licensing") && settingsVersion.ToString().Equals(LicensingSettings1_3.c_version))
      {
        canHandle = true;
      }
      return canHandle;
    }

    protected override Encryptor CreateEncryptor(string keyPassword)
    {
      if (m_encryptor == null)
      {
        // Calls reach the most derived override, which does not call the base one, so for a
        // LicensingSettings1_3 instance the encryptor is cached in this class's own private field.
        byte[] iv = ComputeInitializationVector(typeof(LicensingSettings1_0).ToString());
        byte[] key = Encryptor.GenerateKey(keyPassword, iv);
        m_encryptor = new Encryptor(key, iv);
      }
      return m_encryptor;
    }
  }
}
