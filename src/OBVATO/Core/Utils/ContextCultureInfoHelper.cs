using System.Globalization;
using OBVATO.Core.DataObjects;

namespace OBVATO.Core.Utils
{
    /// <summary>
    /// Cultures for a context in another language.
    /// </summary>
    public static class ContextCultureInfoHelper
    {
        /// <summary>
        /// The culture of the language in the region of the current culture (e.g. "en" on a
        /// "fr-CA" machine gives "en-CA"), with the date format the context uses for it; the
        /// language alone when that region does not exist for it. The context's own culture is
        /// not read: Context.Culture is made here the first time it is asked.
        /// </summary>
        public static CultureInfo CreateCulture(Context context, string language)
        {
            CultureInfo current = CultureInfo.CurrentCulture;
            string region = current.IsNeutralCulture || string.IsNullOrEmpty(current.Name) ? null : new RegionInfo(current.Name).TwoLetterISORegionName;

            CultureInfo culture;
            try
            {
                culture = new CultureInfo(region == null ? language : language + "-" + region);
            }
            catch (CultureNotFoundException)
            {
                // "iv" names the invariant culture (a machine without a locale).
                culture = language == CultureInfo.InvariantCulture.TwoLetterISOLanguageName
                    ? (CultureInfo)CultureInfo.InvariantCulture.Clone()
                    : new CultureInfo(language);
            }

            if (!culture.IsNeutralCulture && context != null)
                culture.DateTimeFormat.ShortDatePattern = context.ApplicationSettings.GetCultureDateFormat(culture);
            return culture;
        }

        /// <summary>
        /// Makes the culture the UI culture of the current thread and of the threads started
        /// from now on.
        /// </summary>
        public static void SetUICulture(CultureInfo cultureInfo)
        {
            if (cultureInfo == null)
                return;
            System.Threading.Thread.CurrentThread.CurrentUICulture = cultureInfo;
            CultureInfo.DefaultThreadCurrentUICulture = cultureInfo;
        }
    }
}
