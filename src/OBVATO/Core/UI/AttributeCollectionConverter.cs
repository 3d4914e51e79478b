/*
 * Turns a JCAttributeCollection into display text for a binding, using the Enum given as converter
 * parameter as the key and returning that attribute's ToString result.
 */
using System;
using System.Windows.Data;
using System.Windows;
using OBVATO.Core.DataAccess;

namespace OBVATO.Core.UI
{
    public class AttributeCollectionConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is JCAttributeCollection && parameter is Enum)
            {
                JCAttributeCollection attributes = value as JCAttributeCollection;
                Enum key = parameter as Enum;
                // A null entry, a value that is not a JCAttributeCollection or a parameter that is
                // not an Enum all yield an empty string, so the target never receives null.
                if (attributes[key] == null)
                {
                    return string.Empty;
                }
                return attributes[key].ToString();
            }
            
            return string.Empty;
        }

        /// <summary>
        /// Converting back is not supported, so bindings using this converter must be one-way.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
