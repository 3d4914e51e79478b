/*
 * Extends EntryDefinition with a scope, an optional default value that Setting's constructor
 * applies, and a settable InternalId. The shorter constructors chain down to an unencrypted
 * definition with Application scope and no default.
 */
using System;

namespace OBVATO.Core.DataObjects
{
  public class SettingDefinition : EntryDefinition
  {
    /// <summary>
    /// Lists the types that the conversions in Setting handle; BaseMetaData stands for all of its
    /// subclasses.
    /// </summary>
    static Type[] s_supportedTypes = { typeof(Boolean), typeof(int), typeof(uint), typeof(double), typeof(DateTime), typeof(string), typeof(BaseMetaData) };

    public SettingDefinition(string name, Type type, bool isEncrypted, SettingScope scope, object defaultValue = null) :
      base(name, type, isEncrypted)
    {
      Scope = scope;
      DefaultValue = defaultValue;
    }

    public SettingDefinition(string name, Type type, bool isEncrypted) : this(name, type, isEncrypted, SettingScope.Application)
    {
    }

    public SettingDefinition(string name, Type type) : this(name, type, false)
    {
    }

    public int InternalId { get; set; }
    public SettingScope Scope { get; private set; }
    public object DefaultValue { get; private set; }

    private bool IsTypeSupported(Type type)
    {
      // Uses assignability, so any subclass of BaseMetaData passes as well as the listed types;
      // the loop stops at the first match.
      bool bTypeSupported = false;
      for (int index = 0; index < s_supportedTypes.Length && !bTypeSupported; ++index)
      {
        if (s_supportedTypes[index].IsAssignableFrom(type))
        {
          bTypeSupported = true;
        }
      }
      return bTypeSupported;
    }
  }
}
