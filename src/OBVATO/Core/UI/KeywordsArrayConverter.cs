/*
 * One-way converter that turns a KeywordLink sequence into an array of the referenced keywords'
 * display names, in sequence order with duplicates kept.
 */
using OBVATO.Core.DataObjects;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace OBVATO.Core.UI
{
    public class KeywordsArrayConverter : JCBaseConverter
    {
        public KeywordsArrayConverter()
        {
        }

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is IEnumerable<KeywordLink>)
            {
                // An empty sequence gives a one-item array holding an empty string, while a value
                // that isn't a KeywordLink sequence, null included, gives an empty array.
                if ((value as IEnumerable<KeywordLink>).Any())
                    return (value as IEnumerable<KeywordLink>)
                        .Select(x => x.KeywordRef.DisplayName)
                        .ToArray();
                else
                    return new string[] { string.Empty };
            }
            return new string[] { };
        }

        /// <summary>
        /// Converting back always throws, so bindings using this converter must be one-way.
        /// </summary>
        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

    }
}
