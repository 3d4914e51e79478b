/*
 * Formats a DateTime for display and parses text back into a DateTime. Formatting takes the first
 * of these that applies: a Context parameter's date format and culture; any other non-null
 * parameter as a custom format, with the current context's culture when there is one; the current
 * context's date format; and finally yyyy-MM-dd. The current context comes from the Contexts
 * singleton and may be null.
 */
using System;
using OBVATO.Core.DataObjects;
using System.Globalization;
using OBVATO.Utilities;

namespace OBVATO.Core.UI
{
    /// <summary>
    /// Converts a datetime object to a string using a content and/or argument parameters to find the right format
    /// </summary>
    public class JCDateConverter : JCBaseConverter
    {
        /// <inheritdoc />
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null)
            {
                // A non-null value must be a boxed DateTime, because the unboxing cast throws
                // InvalidCastException for any other type.
                DateTime dateValue = (DateTime)value;

                if (parameter is Context)
                {
                    return dateValue.ToString(((Context)parameter).ApplicationSettings.DateFormat,
                        ((Context)parameter).Culture);
                }

                Context context = Singleton<Contexts>.Instance.CurrentContext;
                // A non-Context parameter is used through ToString as the format, so a parameter
                // of "MM/yyyy" prints only the month and year.
                if (parameter != null)
                {
                    if (context != null)
                    {
                        return dateValue.ToString(parameter.ToString(), context.Culture);
                    }
                    return dateValue.ToString(parameter.ToString());
                }
                if (context != null)
                {
                    return dateValue.ToString(context.ApplicationSettings.DateFormat,
                        context.Culture);
                }

                return dateValue.ToString("yyyy-MM-dd");
            }

            // A null value passes through unchanged as null.
            return value;
        }

        /// <inheritdoc />
        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is string)
            {
                string stringValue = value as string;
                if (!string.IsNullOrEmpty(stringValue))
                {
                    DateTime result = DateTime.Today;
                    // The parameter is tried first as an exact format with the binding culture,
                    // then the context's date format and culture, then a general parse with the
                    // current culture as fallback.
                    if (parameter is string && DateTime.TryParseExact(stringValue, parameter as string, culture, DateTimeStyles.None, out result))
                    {
                            return result;
                    }
                    // A string parameter that failed as a format skips the context step, because
                    // only a Context parameter or a null parameter yields a context here.
                    Context context = parameter as Context ?? (parameter == null ? Singleton<Contexts>.Instance.CurrentContext : null);
                    if (context != null && DateTime.TryParseExact(stringValue, context.ApplicationSettings.DateFormat, context.Culture, DateTimeStyles.None, out result))
                    {
                            return result;
                    }
                    if (DateTime.TryParse(stringValue, out result))
                    {
                            return result;
                    }
                }
            }

            // Null comes back for non-string input, empty text, and text that none of the parse
            // steps accepts.
            return null;
        }
    }
}
