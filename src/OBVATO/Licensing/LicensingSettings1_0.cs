/*
 * Version 1.0 of the licensing settings. The constructor registers the cache, expiry, timestamp,
 * next-warning and last-try entries. CanHandle lets a caller pick this class for module
 * "Licensing" with version "1.0". CreateEncryptor builds its encryptor once and reuses it. Each
 * later version derives from the one before it, so it inherits these definitions and adds its own.
 */
using System;

using OBVATO.Core.DataObjects;
using OBVATO.Utilities;

namespace OBVATO.Licensing
{
  /// <summary>
  /// Licensing settings (Version 1.0)
  /// </summary>
  /// <remarks>Cache = Response to licensing Request 3.3 R1 uniqument</remarks>
  public class LicensingSettings1_0 : LicensingSettings, ISettingsHandler
  {
    public const string c_version = "1.0";
    public const string c_LicensingCache = "LICCache";                                // Local
    public const string c_LicensingExpiration = "LICCacheExpire";                     // Local
    public const string c_LicensingTimestamp = "LICCacheTimeStamp";                   // Local            Au 3.3 R1 uniquement
    public const string c_LicensingNextWarning = "LICNextWarning";
    public const string c_LicensingLastTry = "LICLastTry";                            // Local (breaking) // Au 3.3 R1 uniquement

    private Encryptor m_encryptor;

    public LicensingSettings1_0(Module module, Version version, string keyPassword, Context context = null)
      : base(module, version, keyPassword, context)
    {
      // The third argument is true for the cache, its expiry and its timestamp and false for the
      // others; next-warning is the only Global entry here, and the rest are Local.
      AddSettingDefinition(new SettingDefinition(c_LicensingTimestamp, typeof(DateTime),
        true, SettingScope.Local, null));
      AddSettingDefinition(new SettingDefinition(c_LicensingCache, typeof(string),
        true, SettingScope.Local, null));
      AddSettingDefinition(new SettingDefinition(c_LicensingExpiration, typeof(DateTime),
        true, SettingScope.Local, null));
      AddSettingDefinition(new SettingDefinition(c_LicensingNextWarning, typeof(int),
        false, SettingScope.Global, null));
      AddSettingDefinition(new SettingDefinition(c_LicensingLastTry, typeof(DateTime),
        false, SettingScope.Local, null));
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
      // Both the module name and the version text must match exactly; any other pair falls through
      // to false.
      if (module.Name.Equals("Licensing") && settingsVersion.ToString().Equals(LicensingSettings1_0.c_version))
      {
        canHandle = true;
      }
      return canHandle;
    }

    protected override Encryptor CreateEncryptor(string keyPassword)
    {
      // The IV comes from this type's full name and the key from the password and that IV; caching
      // the result stops repeated calls from deriving them again.
      if (m_encryptor == null)
      {
        byte[] iv = ComputeInitializationVector(typeof(LicensingSettings1_0).ToString());
        byte[] key = Encryptor.GenerateKey(keyPassword, iv);
        m_encryptor = new Encryptor(key, iv);
      }
      return m_encryptor;
    }
  }
}
