/*
 * Binding converter that returns ValidationManager.ParseErrorMessage for a string value, and an
 * empty string for null or any non-string value, so text targets never receive null.
 */
using OBVATO.Core.DataObjects;
using System;
using System.Globalization;

namespace OBVATO.Core.UI
{
    public class JCParseErrorMsgConverter : JCBaseConverter
    {
        public JCParseErrorMsgConverter()
        { }

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null && value is string)
            {
                return ValidationManager.ParseErrorMessage((string)value);
            }
            else
            {
                return string.Empty;
            }
        }
    }
}
