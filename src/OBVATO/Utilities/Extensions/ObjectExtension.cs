using System;
using System.ComponentModel;
using System.Globalization;

namespace OBVATO.Utilities.Extensions
{
    public static class ObjectExtension
    {
        /// <summary>
        /// The value as a T: null and DBNull give default(T); see the other overload.
        /// </summary>
        public static T CastTo<T>(this object value)
        {
            return CastTo<T>(value, default(T));
        }

        /// <summary>
        /// The value as a T (stored attribute values, query results, settings): null and DBNull
        /// give the default; a T is returned as it is; otherwise it is converted to T, or to the
        /// type under a nullable T: enums from their number or name, numbers, dates and the like
        /// through the invariant culture, a text to a Version, Guid or TimeSpan. A value that can't
        /// be converted gives the default.
        /// </summary>
        public static T CastTo<T>(this object value, T defaultValue)
        {
            if (value == null || value is DBNull)
            {
                return defaultValue;
            }
            if (value is T)
            {
                return (T)value;
            }
            Type target = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            try
            {
                object result;
                if (target == typeof(string))
                {
                    result = Convert.ToString(value, CultureInfo.InvariantCulture);
                }
                else if (target.IsEnum)
                {
                    result = value is string ? Enum.Parse(target, (string)value, true) : Enum.ToObject(target, Convert.ChangeType(value, Enum.GetUnderlyingType(target), CultureInfo.InvariantCulture));
                }
                else if (value is string && target == typeof(Version))
                {
                    result = Version.Parse((string)value);
                }
                else if (value is string && !(typeof(IConvertible).IsAssignableFrom(target)))
                {
                    result = TypeDescriptor.GetConverter(target).ConvertFromInvariantString((string)value);
                }
                else
                {
                    result = Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
                }
                return (T)result;
            }
            catch (Exception e) when (e is InvalidCastException || e is FormatException || e is OverflowException || e is ArgumentException || e is NotSupportedException)
            {
                return defaultValue;
            }
        }
    }
}
