/*
 * Maps the language codes "fr" and "en" to their localized names from UIStrings and maps those
 * names back to the codes. Any other code or name maps to an empty string.
 */
using System;
using System.Globalization;
using System.Windows.Controls;

namespace OBVATO.Core.UI
{
    /// <summary>
    /// Converts a language code into a string
    /// </summary>
    public class JCLanguageConverter : JCBaseConverter
    {
        /// <inheritdoc />
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string result = string.Empty;
            // Matching is exact and case-sensitive, so "FR" or "fr-CA" gives an empty string.
            switch((string)value)
            {
                case "fr":
                    result = UIStrings.LanguageFrench;
            break;
                case "en":
                    result = UIStrings.LanguageEnglish;
                    break;
            }

            return result;
        }

        /// <inheritdoc />
        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string result = string.Empty;

            string defaultCulture = value as string;
            // A ComboBoxItem is read through its Content text, so the item's content has to equal
            // the localized name that Convert produces.
            if (value is ComboBoxItem)
            {
                defaultCulture = ((ComboBoxItem)value).Content.ToString();
            }
            if (defaultCulture.Equals(UIStrings.LanguageFrench))
            {
                result = "fr";
            }
            else if (defaultCulture.Equals(UIStrings.LanguageEnglish))
            {
                result = "en";
            }

            return result;
        }
    }
}
