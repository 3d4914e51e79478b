/*
 * Version 1.4 of the licensing settings adds a Global agreed-terms date and Local entries for the
 * server ping interval, a what's-new web address template and a file deposit address. Building it
 * runs every constructor from LicensingSettings up, so all earlier definitions are registered
 * before these ones.
 */
using System;

using OBVATO.Core.DataObjects;
using OBVATO.Utilities;

namespace OBVATO.Licensing
{
  public class LicensingSettings1_4 : LicensingSettings1_3, ISettingsHandler
  {
    private const string c_version = "1.4";
    public const string c_LicensingAgreedTermsVersion = "LICAgreedTermsVersion";
    public const string c_LicensingFileDepositURL = "LICFileDepositURL";
    public const string c_LicensingServerPing = "LICServerPing";
    public const string c_WhatsNewJEWebURL = "LICWhatsNewJEWebURL";
    public const int c_DefaultLicensingServerPing = 300;                            // 5 minutes
    /// <summary>
    /// If this is filled with string.Format, any literal braces added to the address must be
    /// doubled so they are not read as placeholders.
    /// </summary>
    public const string c_DefaultWhatsNewJEWebURL = "https://guide.vendor.example/jel/{0}/maj.htm?key={1}";      //  {0} = version / {1} = PSN

    private Encryptor m_encryptor;

    public LicensingSettings1_4(Module module, Version version, string keyPassword, Context context = null)
      : base(module, version, keyPassword, context)
    {
      AddSettingDefinition(new SettingDefinition(c_LicensingAgreedTermsVersion, typeof(DateTime),
        false, SettingScope.Global, null));
      AddSettingDefinition(new SettingDefinition(c_LicensingServerPing, typeof(int),
        false, SettingScope.Local, c_DefaultLicensingServerPing));
      AddSettingDefinition(new SettingDefinition(c_WhatsNewJEWebURL, typeof(string),
        false, SettingScope.Local, c_DefaultWhatsNewJEWebURL));
      // The file deposit address defaults to an empty string rather than null, unlike the
      // agreed-terms date, which has no default.
      AddSettingDefinition(new SettingDefinition(c_LicensingFileDepositURL, typeof(string),
        false, SettingScope.Local, string.Empty));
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
      if (module.Name.Equals("Licensing") && settingsVersion.ToString().Equals(LicensingSettings1_4.c_version))
      {
        canHandle = true;
      }
      return canHandle;
    }

    protected override Encryptor CreateEncryptor(string keyPassword)
    {
      if (m_encryptor == null)
      {
        // Same IV source and caching as the earlier versions, so every version passes GenerateKey
        // the same type name and password.
        byte[] iv = ComputeInitializationVector(typeof(LicensingSettings1_0).ToString());
        byte[] key = Encryptor.GenerateKey(keyPassword, iv);
        m_encryptor = new Encryptor(key, iv);
      }
      return m_encryptor;
    }
  }
}
