using System.Globalization;

namespace OBVATO.Utilities.Extensions
{
    public static class CultureInfoExtension
    {
        /// <summary>
        /// Whether the culture is a French one (fr, fr-CA, fr-FR...).
        /// </summary>
        public static bool IsFrench(this CultureInfo culture)
        {
            return culture != null && culture.TwoLetterISOLanguageName == "fr";
        }
    }
}
