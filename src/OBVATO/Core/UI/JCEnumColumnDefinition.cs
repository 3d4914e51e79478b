/*
 * Describes a grid column whose values are enumerations. Both constructors hand the base
 * definition the Enum column type and a new JCEnumConverter for each instance. The enum values
 * come either from a Type or from a string, depending on which constructor is called.
 */
using System;
using System.Windows;

namespace OBVATO.Core.UI
{
  public class JCEnumColumnDefinition : JCColumnDefinition
  {

    /// <summary>
    /// Type-based variant: EnumList is left null, so only EnumType holds the value source.
    /// </summary>
    public JCEnumColumnDefinition(string name,
                              string bindingName,
                              Type enumType,
                              bool canBeFiltered = false,
                              bool isCustomFilter = false) : base(name,
                                                                bindingName,
                                                                ColumnType.Enum,
                                                                canBeFiltered,
                                                                isCustomFilter,
                                                                new JCEnumConverter(),
                                                                null)
    {
      this.EnumType = enumType;
    }
    /// <summary>
    /// String-based variant: EnumType is left null, and the list text is stored exactly as given,
    /// with no parsing or validation.
    /// </summary>
    public JCEnumColumnDefinition(string name,
                              string bindingName,
                              string enumList,
                              bool canBeFiltered = false,
                              bool isCustomFilter = false) : base(name,
                                                                bindingName,
                                                                ColumnType.Enum,
                                                                canBeFiltered,
                                                                isCustomFilter,
                                                                new JCEnumConverter(),
                                                                null)
    {
      this.EnumList = enumList;
    }

    /// <summary>
    /// Both properties have public setters, so callers may change either one or set both after
    /// construction; each constructor fills only one.
    /// </summary>
    public Type EnumType { get; set; }
    public string EnumList { get; set; }
  }
}
