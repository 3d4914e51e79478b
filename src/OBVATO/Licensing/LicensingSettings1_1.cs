/*
 * Version 1.1 of the licensing settings keeps every 1.0 definition through its base constructor
 * and adds two Global entries: a what's-new flag that defaults to false and a what's-new version
 * string.
 */
using System;

using OBVATO.Core.DataObjects;
using OBVATO.Utilities;

namespace OBVATO.Licensing
{
  public class LicensingSettings1_1 : LicensingSettings1_0, ISettingsHandler
  {
    /// <summary>
    /// This private constant hides the inherited one, so LicensingSettings1_1.c_version in
    /// CanHandle means "1.1", while the public 1.0 constant can still be reached from outside.
    /// </summary>
    private const string c_version = "1.1";
    public const string c_LicensingWhatsNewChecked = "LICWhatsNewChecked";
    public const string c_LicensingWhatsNewVersion = "LICWhatsNewVersion";

    private Encryptor m_encryptor;

    public LicensingSettings1_1(Module module, Version version, string keyPassword, Context context = null)
      : base(module, version, keyPassword, context)
    {
      AddSettingDefinition(new SettingDefinition(c_LicensingWhatsNewChecked, typeof(bool),
        false, SettingScope.Global, false));
      AddSettingDefinition(new SettingDefinition(c_LicensingWhatsNewVersion, typeof(string),
        false, SettingScope.Global, null));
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
      if (module.Name.Equals("Licensing") && settingsVersion.ToString().Equals(LicensingSettings1_1.c_version))
      {
        canHandle = true;
      }
      return canHandle;
    }

    protected override Encryptor CreateEncryptor(string keyPassword)
    {
      if (m_encryptor == null)
      {
        // The IV still comes from the LicensingSettings1_0 type name, so for the same password
        // this version passes GenerateKey the same inputs as 1.0.
        byte[] iv = ComputeInitializationVector(typeof(LicensingSettings1_0).ToString());
        byte[] key = Encryptor.GenerateKey(keyPassword, iv);
        m_encryptor = new Encryptor(key, iv);
      }
      return m_encryptor;
    }

  }
}
