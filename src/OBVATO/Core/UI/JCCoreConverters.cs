/*
 * Binding converters, each derived from JCBaseConverter and overriding the single-value or
 * multi-value Convert. They cover equality with the parameter, decimal and amount formatting,
 * scroll and grid sizing from layout values, scaling of numeric resources, seconds to time text
 * and back, type and emptiness tests, dictionary lookup, and permission-based visibility. Input
 * that a converter cannot use generally yields a neutral result such as false, 0, an empty string,
 * null or Collapsed, or is passed through unchanged.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.UI
{
    public class JCEqualConverter : JCBaseConverter
    {
        public JCEqualConverter()
        {
        }

        public override object Convert(object? value, Type? targetType, object? parameter, CultureInfo? culture)
        {
            // This uses object.Equals, so the types must match: a boxed int 1 does not equal the
            // string "1" given as a XAML parameter.
            return object.Equals(value, parameter);
        }
    }


    public class JCCorpoDecimalConverter : JCBaseConverter
    {

        public JCCorpoDecimalConverter()
        {
        }

        public override object Convert(object[]? values, Type? targetType, object? parameter, CultureInfo? culture)
        {
            // With no values, the ConverterParameter itself is returned as the display fallback.
            if (values == null || values.Count() == 0)
            {
                return parameter;
            }
            if (values.First() is decimal)
            {
                decimal value = (decimal)values.First();
                // When there is more than one value, the last one supplies the format. With three
                // or more values, the middle ones are ignored.
                string formatFinalDecimal = values.Count() > 1 ? values.Last().ToString() : string.Empty;
                if (string.IsNullOrEmpty(formatFinalDecimal) && parameter != null && !string.IsNullOrEmpty(parameter.ToString()))
                {
                    formatFinalDecimal = parameter.ToString();
                }
                if (!string.IsNullOrEmpty(formatFinalDecimal))
                {
                    return value.ToCorporativeNumber(CultureInfo.CurrentUICulture, formatFinalDecimal);
                }
                else
                {
                    // When neither the bindings nor the parameter give a format, "00##########" is
                    // the default passed to ToCorporativeNumber.
                    return value.ToCorporativeNumber(CultureInfo.CurrentUICulture, "00##########");
                }
            }
            else
            {
                return string.Empty;
            }
        }

        public override object Convert(object? value, Type? targetType, object? parameter, CultureInfo? culture)
        {
            if (value == null || !(value is decimal))
            {
                // Non-decimal input becomes the boxed int 0. That is not a decimal, so the as-cast
                // yields null and GetValueOrDefault gives 0m.
                value = 0;
            }
            decimal val = (value as decimal?).GetValueOrDefault();
            string formatFinalDecimal = null;
            if (parameter != null && !string.IsNullOrEmpty(parameter.ToString()))
            {
                formatFinalDecimal = parameter.ToString();
                return val.ToCorporativeNumber(CultureInfo.CurrentUICulture, formatFinalDecimal);
            }
            else
            {
                return val.ToCorporativeNumber(CultureInfo.CurrentUICulture, "00##########");
            }
        }
    }

    public class JCAmountConverter : JCBaseConverter
    {
        public JCAmountConverter()
        {
        }

        public override object Convert(object? value, Type? targetType, object? parameter, CultureInfo? culture)
        {
            if (value == null)
            {
                // A null value returns the ConverterParameter, which lets a binding show a
                // placeholder for a missing amount.
                return parameter;
            }
            if (value is decimal)
            {
                // "N" adds group separators and uses the culture's default decimal digits; for
                // example, 1234.5 becomes "1,234.50" in en-US.
                return ((decimal)value).ToString("N", CultureInfo.CurrentUICulture);
            }
            return value;
        }

        public override object ConvertBack(object? value, Type? targetType, object? parameter, CultureInfo? culture)
        {
            return null;
        }
    }

    public class JCFrozenOffsetToScrollVisibility : JCBaseConverter
    {
        public JCFrozenOffsetToScrollVisibility()
        {
        }

        public override object Convert(object?[]? values, Type? targetType, object? parameter, CultureInfo? culture)
        {
            // Expects the content width first and the available width second; any other shape or
            // type disables scrolling.
            if (values != null && values.Length == 2 && values[0] is double && values[1] is double)
            {
                double contentWidth = (double)values[0];
                double availableWidth = (double)values[1];

                // Only a strict overflow switches to Auto, so equal widths stay Disabled.
                if (contentWidth > availableWidth)
                    return ScrollBarVisibility.Auto;
            }

            return ScrollBarVisibility.Disabled;
        }
    }


    public class JCCoreRessourceMultiplierConverter : JCBaseConverter
    {
        public JCCoreRessourceMultiplierConverter()
        {
        }

        public override object Convert(object? value, Type? targetType, object? parameter, CultureInfo? culture)
        {

            // The value is a percentage, and the parameter names a double field of JCCoreResource.
            if (parameter == null || value == null || !(value is double))
            {
                return 0;
            }
            string parameterStr = parameter.ToString();
            double multiplier = (double)value;
            if (!string.IsNullOrEmpty(parameterStr))
            {
                System.Reflection.FieldInfo field = typeof(JCCoreResource).GetField(parameterStr);

                if (field != null && field.FieldType == typeof(double))
                {
                    // The field is read from the shared JCCoreResource instance and scaled by
                    // value/100; for example, a field of 24 with a value of 50 gives 12.
                    return (double)field.GetValue(Singleton<JCCoreResource>.Instance) * (multiplier / 100);
                }
            }
            return 0;
        }
    }

    public class JCSecondsToTimeSpanStringConverter : JCBaseConverter
    {
        public JCSecondsToTimeSpanStringConverter()
        {
        }

        public override object Convert(object? value, Type? targetType, object? parameter, CultureInfo? culture)
        {
            if (value != null && value is Int32)
            {
                // The "g" format is the culture-sensitive short form; for example, 3725 seconds
                // gives "1:02:05".
                return TimeSpan.FromSeconds((int)value).ToString("g");
            }
            return value;
        }

        public override object ConvertBack(object? value, Type? targetType, object? parameter, CultureInfo? culture)
        {
            if (value is string)
            {
                var timeSpanText = value as string;
                if (!string.IsNullOrEmpty(timeSpanText))
                {
                    // Parsing uses the same "g" format and the binding culture, and TotalSeconds
                    // is truncated to int. Empty or unparseable text yields null.
                    if (TimeSpan.TryParseExact(timeSpanText, "g", culture, System.Globalization.TimeSpanStyles.None, out TimeSpan time))
                        return (int)time.TotalSeconds;
                }
            }
            return null;
        }
    }

    public class JCIsFromTypeConverter : JCBaseConverter
    {
        public JCIsFromTypeConverter()
        {
        }

        public override object Convert(object? value, Type? targetType, object? parameter, CultureInfo? culture)
        {
            // The parameter must be a Type. The result is true when the value's runtime type is
            // that type or derives from or implements it, and false for a null value.
            if (parameter != null && parameter is Type && value != null && (parameter as Type).IsAssignableFrom(value.GetType()))
            {
                return true;
            }
            return false;
        }
    }

    public class JCIsNotNullOrEmptyConverter : JCBaseConverter
    {
        public JCIsNotNullOrEmptyConverter()
        {
        }

        public override object Convert(object? value, Type? targetType, object? parameter, CultureInfo? culture)
        {
            if (value == null)
            {
                return false;
            }
            if (value is string && string.IsNullOrEmpty((string)value))
            {
                return false;
            }
            // An int of zero counts as empty, like null and the empty string. Other numeric zeros,
            // such as 0.0 or 0m, count as present.
            if (value is int && (int)value == 0)
            {
                return false;
            }
            return true;
        }
    }

    public class JCBooleanToGridLengthConverter : JCBaseConverter
    {
        public JCBooleanToGridLengthConverter()
        {
        }

        public override object Convert(object? value, Type? targetType, object? parameter, CultureInfo? culture)
        {
            // Only a boxed true gives a star length that takes the remaining space. False, null or
            // any other value collapses the row or column to zero pixels.
            if (true.Equals(value))
                return new GridLength(1, GridUnitType.Star);

            return new GridLength(0, GridUnitType.Pixel);
        }
    }

    public class JCDictionaryPickerConverter : JCBaseConverter
    {
        public JCDictionaryPickerConverter()
        {
        }

        public override object Convert(object?[]? values, Type? targetType, object? parameter, CultureInfo? culture)
        {
            if (values != null && values.Length == 2)
            {
                var dictionary = values[0] as System.Collections.IDictionary;
                var key = values[1];

                // Expects the dictionary first and the key second. A non-dictionary, a null key or
                // a missing key yields null.
                if (dictionary != null && key != null && dictionary.Contains(key))
                    return dictionary[key];
            }
            return null;
        }
    }

    public class JCPermissionHasAccessVisibilityConverter : JCBaseConverter
    {
        public JCPermissionHasAccessVisibilityConverter()
        {
        }

        /// <summary>
        /// The feature id arrives as the bound value and the action id as the ConverterParameter.
        /// Both must be boxed ints, so a string parameter written in XAML gives Collapsed.
        /// </summary>
        public override object Convert(object? featureId, Type? targetType, object? permissionActionId, CultureInfo? culture)
        {
            if (featureId == null || permissionActionId == null)
            {
                return Visibility.Collapsed;
            }

            if (featureId is Int32 && permissionActionId is Int32 &&
                Singleton<PermissionManager>.Instance.HasAccess((int)featureId, (int)permissionActionId, Singleton<Contexts>.Instance.CurrentContext))
            {
                return Visibility.Visible;
            }
            return Visibility.Collapsed;
        }
    }


}
