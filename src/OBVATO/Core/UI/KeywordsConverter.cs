/*
 * One-way converter that joins the display names of a KeywordLink sequence into one
 * comma-separated string, sorted case-insensitively in the current culture.
 */
using OBVATO.Core.DataObjects;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace OBVATO.Core.UI
{
    public class KeywordsConverter : JCBaseConverter
    {
        public KeywordsConverter()
        {
        }

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is IEnumerable<KeywordLink>)
            {
                // Example: names "beta", "Alpha", "beta" give "Alpha, beta, beta". An empty
                // sequence gives an empty string, as does any other value.
                return string.Join(", ",
                    (value as IEnumerable<KeywordLink>)
                    .Select(x => x.KeywordRef.DisplayName)
                    .OrderBy(x => x, StringComparer.CurrentCultureIgnoreCase)
                    .ToArray());
            }
            return string.Empty;
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

    }
}
