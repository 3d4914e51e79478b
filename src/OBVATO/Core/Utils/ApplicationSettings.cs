using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using OBVATO.Core.DataObjects;

namespace OBVATO.Core.Utils
{
    /// <summary>
    /// The display formats of a context: the date format chosen for its culture in the Core module
    /// (CoreDateFormatDictionary, by culture name) or else the culture's own, the time format and
    /// the phone number format. Read once per context.
    /// </summary>
    public class ApplicationSettings
    {
        /// <summary>
        /// Phone numbers as (514) 555-1234: area code, exchange, number.
        /// </summary>
        public const string c_DefaultPhoneNumberFormat = "({0}) {1}-{2}";

        private readonly Context m_Context;
        private Dictionary<string, string> m_DateFormats;
        private string m_DefaultAreaCode;

        public ApplicationSettings(Context context)
        {
            m_Context = context;
        }

        private CultureInfo Culture
        {
            get { return m_Context?.Culture ?? CultureInfo.CurrentCulture; }
        }

        /// <summary>
        /// The date format for the given culture.
        /// </summary>
        public string GetCultureDateFormat(CultureInfo culture)
        {
            culture = culture ?? Culture;
            string format;
            if (DateFormats.TryGetValue(culture.Name, out format) && !string.IsNullOrEmpty(format))
                return format;
            if (DateFormats.TryGetValue(culture.TwoLetterISOLanguageName, out format) && !string.IsNullOrEmpty(format))
                return format;
            return culture.DateTimeFormat.ShortDatePattern;
        }

        /// <summary>
        /// The date format of the current culture; setting it changes the format of the current
        /// language in the formats read by GetCultureDateFormat.
        /// </summary>
        public string DateFormat
        {
            get { return GetCultureDateFormat(Culture); }
            set
            {
                DateFormats.Remove(Culture.Name);
                DateFormats[Culture.TwoLetterISOLanguageName] = value;
            }
        }

        public string TimeFormat
        {
            get { return Culture.DateTimeFormat.ShortTimePattern; }
        }

        public string DateTimeFormat
        {
            get { return DateFormat + " " + TimeFormat; }
        }

        public string PhoneNumberFormat
        {
            get { return c_DefaultPhoneNumberFormat; }
        }

        /// <summary>
        /// The area code given to a phone number entered without one: that of the office's own
        /// number when it has one.
        /// </summary>
        public string DefaultIndicatifRegional
        {
            get
            {
                if (m_DefaultAreaCode == null)
                {
                    CoreModule coreModule = m_Context?.Storage != null ? CoreModule.GetCoreModule(m_Context) : null;
                    Actor office = coreModule?.GetBureauActorRef();
                    m_DefaultAreaCode = office?.Phones?.Select(x => x.Number?.AreaCode).FirstOrDefault(x => !string.IsNullOrEmpty(x)) ?? string.Empty;
                }
                return m_DefaultAreaCode;
            }
        }

        private Dictionary<string, string> DateFormats
        {
            get
            {
                if (m_DateFormats == null)
                {
                    CoreModule coreModule = m_Context?.Storage != null ? CoreModule.GetCoreModule(m_Context) : null;
                    m_DateFormats = coreModule?.GetDateFormatDictionary() ?? new Dictionary<string, string>();
                }
                return m_DateFormats;
            }
        }
    }
}
