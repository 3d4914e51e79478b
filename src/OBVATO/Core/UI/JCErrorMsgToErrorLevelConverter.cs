/*
 * Binding converter that returns ValidationManager.GetErrorLevel for a string message; null or any
 * non-string value converts to null.
 */
using OBVATO.Core.DataObjects;
using System;
using System.Globalization;

namespace OBVATO.Core.UI
{
    public class JCErrorMsgToErrorLevelConverter : JCBaseConverter
    {
        public JCErrorMsgToErrorLevelConverter()
        { }

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null && value is string)
            {
                return ValidationManager.GetErrorLevel((string)value);
            }
            else
            {
                return null;
            }
        }
    }
}
