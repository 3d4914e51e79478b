/*
 * Filters items by a property value read through reflection and optionally passed through an
 * IValueConverter. An item is kept when the value's text, or any element's text for a collection,
 * is among the base filter's checked entries.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Data;

namespace OBVATO.Core.UI
{
  public class JCPropertyFilter : JCFilter
  {
    #region PROPERTIES

    private PropertyInfo m_Property = null;

    public PropertyInfo Property
    {
      set { m_Property = value; }
      get { return m_Property; }
    }
    public IValueConverter Converter { get; set; }
    public object ConverterParameter { get; set; }

    #endregion
    #region OVERRIDED METHODS


    protected override bool DoFilter(object item)
    {
      object value = this.GetValue(item);
      string svalue = null;

      // A collection matches as soon as one non-null element's text is checked. For elements A,
      // null, B with B checked, the result is true at B. A string is not an ICollection, so it is
      // compared whole.
      if (value is ICollection)
      {
        foreach (var s in (ICollection)value)
        {
          if (s != null)
          {
            svalue = s.ToString();
            if (this.m_CheckedLookup.Contains(svalue))
              return true;
          }
        }
      }
      else
      {
        svalue = value.ToString();
        if (this.m_CheckedLookup.Contains(svalue)) { return true; }
      }
      return false;
    }

    protected override object GetValue(object item)
    {
      object value = null;
      if (this.Property != null)
      {
        object tmp = this.Property.GetValue(item, null);
        value = this.Converter != null ? this.Converter.Convert(tmp, null, this.ConverterParameter, null) : tmp;
      }
      else
      {
        // Without a Property, the converter receives the whole item; with neither a Property nor a
        // converter, the value is null.
        value = this.Converter != null ? this.Converter.Convert(item, null, this.ConverterParameter, null) : null;
      }

      // Null becomes an empty string, so the ToString call in DoFilter never receives null.
      if (value == null)
      {
        value = string.Empty;
      }
      return value;
    }
    #endregion
  }
}
