/*
 * Picks out, from a set of business object properties, the descriptions of those whose definition
 * category equals the localized category string for an integer parameter and whose BoolValue is
 * true. Every path returns a string array.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Globalization;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;

namespace OBVATO.Core.UI
{
    /// <summary>
    /// Converts an array of properties and a category to return related properties
    /// </summary>
    public class PropertiesArrayConverter : JCBaseConverter
    {
        /// <inheritdoc />
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is IEnumerable<BusinessObjectProperty> && parameter is int)
            {
                if (!(value as IEnumerable<BusinessObjectProperty>).Any())
                {
                    // Empty input or no matches give a one-element array holding an empty string,
                    // while a wrong value or parameter type gives an empty array.
                    return new string[] { string.Empty };
                }

                // The category string is looked up through the LocalizableStringManager singleton
                // for each property, and a null or false BoolValue excludes the property. The
                // query is lazy, so the Any check and the Select each run the filter again.
                IEnumerable<BusinessObjectProperty> properties = (value as IEnumerable<BusinessObjectProperty>).Where(x => ((x.Definition.Category).Equals(Singleton<LocalizableStringManager>.Instance.GetLocalizableString("property_definition_category", (int)parameter))) && (x.BoolValue.HasValue && x.BoolValue.Value == true));
                if (!properties.Any())
                {
                    return new string[] { string.Empty };
                }

                return properties.Select(x => x.Definition.Description.Value).ToArray();
            }

            return new string[0];
        }

        /// <inheritdoc />
        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
