/*
 * Immutable description of a stored entry: its name, the .NET Type its value is read as, and
 * whether it is kept encrypted; all three are fixed at construction.
 */
using OBVATO.Utilities;
using System;

namespace OBVATO.Core.DataObjects
{
  public class EntryDefinition
  {
    private string m_name;
    private Type m_type;
    private bool m_isEncrypted;

    public EntryDefinition(string name, Type type, bool isEncrypted)
    {
      m_name = name;
      m_type = type;
      m_isEncrypted = isEncrypted;
    }

    public string Name
    {
      get { return m_name; }
    }

    public Type Type
    {
      get { return m_type; }
    }

    public bool IsEncrypted
    {
      get { return m_isEncrypted; }
    }
  }
}
