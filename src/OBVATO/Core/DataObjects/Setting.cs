/*
 * Holds one stored setting in two forms: RawValue, the form kept in storage, and Value, the typed
 * form. Value is decoded lazily from RawValue and re-encoded into it on every change. Encrypted
 * definitions go through string conversion plus the current Encryptor, BaseMetaData types go
 * through JSON, and other values are stored as they are. Decoding falls back to a legacy
 * Encryptor; when that succeeds, it re-encrypts with the current one and writes the setting back
 * through its Settings. State tells whether the value came from storage, was never defined, or was
 * changed through Value.
 */
using System;
using System.Globalization;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using Newtonsoft.Json;

namespace OBVATO.Core.DataObjects
{
  public class Setting
  {
    /// <summary>
    /// The names of the licensing settings, as the licensing settings handlers define them.
    /// </summary>
    public static class SettingKey
    {
      public const string LICCache = "LICCache";
      public const string LICCacheExpire = "LICCacheExpire";
      public const string LICCacheTimeStamp = "LICCacheTimeStamp";
      public const string LICNextWarning = "LICNextWarning";
      public const string LICLastTry = "LICLastTry";
      public const string LICRegClientNo = "LICRegClientNo";
      public const string LICRegClientAccess = "LICRegClientAccess";
      public const string LicSvcUrl = "LicSvcUrl";
      public const string LicProductKey = "LicProductKey";
      public const string LICSessionExpiration = "LICSessionExpiration";
      public const string LICAgreedTermsVersion = "LICAgreedTermsVersion";
      public const string LICFileDepositURL = "LICFileDepositURL";
      public const string LICServerPing = "LICServerPing";
      public const string LICWhatsNewJEWebURL = "LICWhatsNewJEWebURL";
      public const string LICDownloadedDocTemplate = "LICDownloadedDocTemplate";
      public const string LICDownloadedActivityTemplate = "LICDownloadedActivityTemplate";
      public const string LICDownloadedReportTemplate = "LICDownloadedReportTemplate";
      public const string LICKeepSessionAlivePing = "LICKeepSessionAlivePing";
      public const string LICAccessTypeCacheTimestamp = "LICAccessTypeCacheTimestamp";
      public const string LICAccessTypeCacheExiprationTime = "LICAccessTypeCacheExiprationTime";
    }

    /// <summary>
    /// The raw value is authoritative and m_value is a cache; whenever the cache is null and a raw
    /// value exists, reading Value decodes again, so a value that decodes to null is retried on
    /// every read.
    /// </summary>
    private object m_RawValue;
    private object m_value;
    private DateTime m_timestamp;
    protected Encryptor m_encryptor;
    protected Encryptor m_legacyEncryptor;
    private Settings m_settings;

    public Setting(SettingDefinition definition, object value, DateTime timestamp, Encryptor encryptor,
      Encryptor legacyEncryptor, Settings settings, SettingState state = SettingState.Unmodified)
    {
      this.Definition = definition;
      // Goes through the RawValue setter, so a DBNull read from storage leaves the raw value null.
      this.RawValue = value;
      State = state;
      m_timestamp = timestamp;
      m_encryptor = encryptor;
      m_legacyEncryptor = legacyEncryptor;
      m_settings = settings;
    }

    public Setting(SettingDefinition definition, Encryptor encryptor, Encryptor legacyEncryptor, Settings settings)
    {
      this.Definition = definition;
      this.State = SettingState.Undefined;
      this.m_timestamp = DateTime.MinValue;
      m_encryptor = encryptor;
      m_legacyEncryptor = legacyEncryptor;
      m_settings = settings;

      // The default is assigned through Value, so it is encoded, and encrypted when required;
      // because that setter calls ChangeState, such a setting starts as Modified rather than
      // Undefined.
      if (definition.DefaultValue != null)
      {
        Value = definition.DefaultValue;
      }
    }

    public SettingDefinition Definition { get; private set; }

    public virtual object Value
    {
      get
      {
        if (m_value == null && m_RawValue != null)
        {
          GetValue();
        }
        return m_value;
      }

      set
      {
        // Decoding first lets the comparison below see the current typed value rather than an
        // empty cache; assigning an equal value leaves State and RawValue untouched.
        if (m_value == null && m_RawValue != null)
        {
          GetValue();
        }
        if (!Equals(m_value, value))
        {
          m_value = value;

          // Null and DBNull are never encrypted; they fall through to the last branch and are
          // stored as they are.
          if (Definition.IsEncrypted && value != null && value != DBNull.Value)
          {
            m_RawValue = m_encryptor.Encrypt(ConvertToString(value));
          }
          else if (m_value is BaseMetaData)
          {
            m_RawValue = JsonConvert.SerializeObject(value);
          }
          else
          {
            m_RawValue = value;
          }
          ChangeState();
        }
      }
    }

    private void GetValue()
    {
      // A blank raw value on an encrypted setting is not decrypted; it is handled by the branch
      // below like an unencrypted one.
      if (Definition.IsEncrypted && !string.IsNullOrWhiteSpace(m_RawValue.CastTo<string>()))
      {
        // Decrypt
        m_value = ConvertFromString(m_encryptor.Decrypt(m_RawValue.CastTo<string>()));

        // Try the legacy decrpytor
        if (m_value == null)
        {
          // ConvertFromString returns null only for a null string, so the legacy Encryptor is
          // tried only when the current one's Decrypt returns null.
          var legacyValue = ConvertFromString(m_legacyEncryptor.Decrypt(m_RawValue.CastTo<string>()));
          if (legacyValue != null)
          {
            // Moves the stored value to the current Encryptor and saves it at once; State is not
            // changed by this.
            m_RawValue = m_encryptor.Encrypt(ConvertToString(legacyValue));
            m_settings.SaveSetting(this);
            m_value = legacyValue;
          }
        }
      }
      else
      {
        // BaseMetaData types, subclasses included, are read from JSON with MetaDataConverter,
        // matching the SerializeObject call in the Value setter.
        if (typeof(BaseMetaData).IsAssignableFrom(Definition.Type))
        {
          m_value = JsonConvert.DeserializeObject<BaseMetaData>(m_RawValue.CastTo<string>(),
            new MetaDataConverter());
        }
        else
        {
          m_value = m_RawValue;
        }
      }
    }

    internal object RawValue
    {
      get { return m_RawValue; }

      set
      {
        // DBNull is ignored and keeps the previous raw value; any other assignment drops the
        // cached Value, so the next read decodes the new raw value.
        if (!(value is DBNull))
        {
          m_RawValue = value;
          m_value = null;
        }
      }
    }

    public SettingState State { get; set; }

    public DateTime TimeStamp
    {
      get { return m_timestamp; }
      internal set { m_timestamp = value; }
    }

    /// <summary>
    /// Gets or sets the actor id from which this setting originated.
    /// </summary>
    /// <value>The id of the actor or 0</value>
    public int ActorId { get; set; }

    /// <summary>
    /// Gets or sets the profile id from which this setting originated.
    /// </summary>
    /// <value>The id of the profile or 0</value>
    public int ProfileId { get; set; }

    public long RowVersion { get; set; }

    /// <summary>
    /// Converts a string to a value based on the setting type.
    /// </summary>
    /// <param name="value">The string to convert to a value</param>
    /// <returns>A value object</returns>
    protected object ConvertFromString(string value)
    {
      if (value == null)
        return null;
      // Parsing is chosen by the type's short name; a failed parse, or any other type, returns the
      // input string unchanged. For Int32, the text 42 becomes the int 42, while abc stays the
      // string abc.
      object result = value;
      switch (this.Definition.Type.Name)
      {
        case "Boolean":
          bool bValue;
          if (!bool.TryParse(value, out bValue))
            break;
          result = bValue;
          break;
        case "Int32":
          int iValue;
          if (!int.TryParse(value, out iValue))
            break;
          result = iValue;
          break;
        case "UInt32":
          uint uiValue;
          if (!uint.TryParse(value, out uiValue))
            break;
          result = uiValue;
          break;
        case "Double":
          double dValue;
          if (!double.TryParse(value, out dValue))
            break;
          result = dValue;
          break;
        // Uses the same fixed invariant format that ConvertToString writes, so DateTime values
        // round-trip through encryption.
        case "DateTime":
          DateTime dtValue;
          if (DateTime.TryParseExact(value, "yyyy-MM-dd HH:mm:ss.fff", (IFormatProvider) CultureInfo.InvariantCulture,
            DateTimeStyles.None, out dtValue))
          {
            result = dtValue;
            break;
          }
          break;
      }
      return result;
    }

    /// <summary>
    /// Converts a value to a string based on the setting type.
    /// </summary>
    /// <param name="value">The value to convert to a string</param>
    /// <returns>A string representation of the value</returns>
    protected string ConvertToString(object value)
    {
      if (value == null)
        return null;
      string str = (string)null;
      // Example: a Boolean true becomes True, which bool.TryParse in ConvertFromString reads back
      // as true.
      switch (this.Definition.Type.Name)
      {
        case "DateTime":
          DateTime dateTime = (DateTime) value;
          str = dateTime.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
          break;
        case "String":
          str = (string) value;
          break;
        default:
          str = value.ToString();
          break;
      }
      return str;
    }

    protected void ChangeState()
    {
      // Called by the Value setter only when the value actually changes.
      this.State = SettingState.Modified;
    }
  }
}
