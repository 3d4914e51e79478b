using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;

namespace OBVATO.Utilities.Extensions
{
    public static class StringExtensions
    {
        /// <summary>
        /// "true"/"false" in any case, or a whole number (not zero is true); anything else gives
        /// the default.
        /// </summary>
        public static bool ToBool(this string value, bool defaultValue = false)
        {
            bool result;
            if (bool.TryParse(value?.Trim(), out result))
            {
                return result;
            }
            int number;
            if (int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
            {
                return number != 0;
            }
            return defaultValue;
        }

        /// <summary>
        /// The whole number written in the text, or the default when there is none.
        /// </summary>
        public static int ToInteger(this string value, int defaultValue = 0)
        {
            int result;
            return int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out result) ? result : defaultValue;
        }

        /// <summary>
        /// True when the text is a whole number (as int.TryParse reads it).
        /// </summary>
        public static bool IsInteger(this string value)
        {
            int result;
            return int.TryParse(value, out result);
        }

        /// <summary>
        /// The first of value and others that is neither null nor empty; when all are, the last one.
        /// </summary>
        public static string Coalesce(this string value, params string[] others)
        {
            if (!string.IsNullOrEmpty(value) || others == null || others.Length == 0)
            {
                return value;
            }
            return others.FirstOrDefault(x => !string.IsNullOrEmpty(x)) ?? others[others.Length - 1];
        }

        /// <summary>
        /// The text with each of oldValues replaced by newValue, in their order.
        /// </summary>
        public static string Replace(this string text, string[] oldValues, string newValue)
        {
            if (text == null || oldValues == null)
            {
                return text;
            }
            foreach (string oldValue in oldValues.Where(x => !string.IsNullOrEmpty(x)))
            {
                text = text.Replace(oldValue, newValue);
            }
            return text;
        }

        /// <summary>
        /// The text with each key of replacements replaced by its value, in their order; with
        /// ignoreCase the keys match whatever their case.
        /// </summary>
        public static string Replace(this string text, IDictionary<string, string> replacements, bool ignoreCase)
        {
            if (text == null || replacements == null)
            {
                return text;
            }
            foreach (var pair in replacements.Where(x => !string.IsNullOrEmpty(x.Key)))
            {
                text = ignoreCase
                    ? System.Text.RegularExpressions.Regex.Replace(text, System.Text.RegularExpressions.Regex.Escape(pair.Key), (pair.Value ?? string.Empty).Replace("$", "$$"), System.Text.RegularExpressions.RegexOptions.IgnoreCase)
                    : text.Replace(pair.Key, pair.Value);
            }
            return text;
        }

        /// <summary>
        /// The text without its accents: "Éléonore" gives "Eleonore".
        /// </summary>
        public static string RemoveDiatrics(this string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }
            StringBuilder builder = new StringBuilder(value.Length);
            foreach (char c in value.Normalize(NormalizationForm.FormD))
            {
                if (CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark)
                {
                    builder.Append(c);
                }
            }
            return builder.ToString().Normalize(NormalizationForm.FormC);
        }

        /// <summary>
        /// Each line break (CR LF, LF or CR) replaced by the given text (a space by default, as
        /// the callers that join lines pass).
        /// </summary>
        public static string RemoveNewLine(this string value, string replacement = " ")
        {
            if (value == null)
            {
                return null;
            }
            return value.Replace("\r\n", replacement).Replace("\n", replacement).Replace("\r", replacement);
        }

        /// <summary>
        /// The text with only the first occurrence of search replaced.
        /// </summary>
        public static string ReplaceFirst(this string text, string search, string replacement)
        {
            int index = text.IndexOf(search, StringComparison.Ordinal);
            if (index < 0)
            {
                return text;
            }
            return text.Substring(0, index) + replacement + text.Substring(index + search.Length);
        }

        /// <summary>
        /// The position of the close character that ends the sequence opened at start, nested
        /// sequences counted: in "{a{b}c}", from 0, gives 6. -1 when it isn't closed.
        /// </summary>
        public static int IndexOfEndingSequence(this string text, char open, char close, int start)
        {
            int depth = 0;
            for (int i = start; i < text.Length; i++)
            {
                if (text[i] == open)
                {
                    depth++;
                }
                else if (text[i] == close)
                {
                    depth--;
                    if (depth <= 0)
                    {
                        return i;
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// The text without the given character at its end: "http://host/" gives "http://host".
        /// </summary>
        public static string RemoveTrailingChars(this string value, char trailing)
        {
            return value?.TrimEnd(trailing);
        }

        /// <summary>
        /// The text without its quotes: "\"a b\"" gives "a b". A text that does not both begin and
        /// end with the quote character is given as it is.
        /// </summary>
        public static string Unquote(this string value, char quote = '"')
        {
            if (value != null && value.Length >= 2 && value[0] == quote && value[value.Length - 1] == quote)
            {
                return value.Substring(1, value.Length - 2);
            }
            return value;
        }

        /// <summary>
        /// The first length characters of the text.
        /// </summary>
        public static string Truncate(this string value, int length)
        {
            if (value == null || value.Length <= length)
            {
                return value;
            }
            return value.Substring(0, length);
        }

        /// <summary>
        /// Reads "9.1.2.3" as a version; null when it isn't one. With forceThreeDigits, only major,
        /// minor and build are kept; with fillEmpty, the missing parts are 0.
        /// </summary>
        public static Version ToVersion(this string value, bool fillEmpty = false, bool forceThreeDigits = false)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return null;
            }
            string[] parts = value.Trim().Split('.');
            int count = Math.Min(parts.Length, forceThreeDigits ? 3 : 4);
            int[] numbers = new int[fillEmpty ? (forceThreeDigits ? 3 : 4) : Math.Max(count, 2)];
            for (int i = 0; i < count; i++)
            {
                if (!int.TryParse(parts[i], NumberStyles.None, CultureInfo.InvariantCulture, out numbers[i]))
                {
                    return null;
                }
            }
            switch (numbers.Length)
            {
                case 2: return new Version(numbers[0], numbers[1]);
                case 3: return new Version(numbers[0], numbers[1], numbers[2]);
                default: return new Version(numbers[0], numbers[1], numbers[2], numbers[3]);
            }
        }

        /// <summary>
        /// The text with its first letter in upper case.
        /// </summary>
        public static string CapitalizeFirstLetter(this string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }
            return char.ToUpper(value[0]) + value.Substring(1);
        }

        /// <summary>
        /// Each word with its first letter in upper case and the others in lower case: "JEAN
        /// tremblay" gives "Jean Tremblay".
        /// </summary>
        public static string CapitalizeEachFirstLetterFromPhrase(this string value, CultureInfo culture = null)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }
            return (culture ?? CultureInfo.CurrentCulture).TextInfo.ToTitleCase(value.ToLower(culture ?? CultureInfo.CurrentCulture));
        }

        /// <summary>
        /// Only the letters and digits of the text.
        /// </summary>
        public static string ToAlphaNumeric(this string value)
        {
            if (value == null)
            {
                return null;
            }
            return new string(value.Where(char.IsLetterOrDigit).ToArray());
        }

        /// <summary>
        /// "#RRGGBBAA" as "#AARRGGBB", the order colour converters read. Other texts are returned
        /// as they are.
        /// </summary>
        public static string RGBAtoARGB(this string value)
        {
            if (value == null || value.Length != 9 || value[0] != '#')
            {
                return value;
            }
            return "#" + value.Substring(7, 2) + value.Substring(1, 6);
        }

        /// <summary>
        /// "#AARRGGBB" as "#RRGGBBAA".
        /// </summary>
        public static string ARGBtoRGBA(this string value)
        {
            if (value == null || value.Length != 9 || value[0] != '#')
            {
                return value;
            }
            return "#" + value.Substring(3, 6) + value.Substring(1, 2);
        }

        public static SecureString ToSecureString(this string value)
        {
            if (value == null)
            {
                return null;
            }
            SecureString secure = new SecureString();
            foreach (char c in value)
            {
                secure.AppendChar(c);
            }
            secure.MakeReadOnly();
            return secure;
        }

        public static string ToPlainTextString(this SecureString value)
        {
            if (value == null)
            {
                return null;
            }
            IntPtr pointer = Marshal.SecureStringToGlobalAllocUnicode(value);
            try
            {
                return Marshal.PtrToStringUni(pointer);
            }
            finally
            {
                Marshal.ZeroFreeGlobalAllocUnicode(pointer);
            }
        }

        /// <summary>
        /// The numbers of the texts, null for a text that isn't one.
        /// </summary>
        public static int?[] ParseToNullableIntArray(this string[] values)
        {
            if (values == null)
            {
                return null;
            }
            return values.Select(x =>
            {
                int number;
                return int.TryParse(x, NumberStyles.Integer, CultureInfo.InvariantCulture, out number) ? (int?)number : null;
            }).ToArray();
        }
    }
}
