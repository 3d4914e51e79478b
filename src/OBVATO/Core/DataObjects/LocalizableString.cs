using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// One entry of a string list: its text in each language the program uses ("fr", "en") and the
    /// system text ("sys"), with its id in the list, its system id and its rank.
    /// </summary>
    public class LocalizableString : JCBaseModel, IComparable, IComparable<LocalizableString>
    {
        /// <summary>
        /// The languages every entry carries, and the key of the system text.
        /// </summary>
        public static readonly string[] SupportedLanguages = { "fr", "en" };
        public const string c_SystemKey = "sys";

        private readonly Dictionary<string, string> m_Values;
        private bool m_IsDirty;
        private int m_Id;
        private int m_SystemId;
        private int m_Rank;
        private bool m_IsSystem;
        private readonly bool m_IsReadOnly;

        public LocalizableString()
            : this(false, false)
        {
        }

        public LocalizableString(bool isSystem, bool isReadOnly)
        {
            m_IsSystem = isSystem;
            m_IsReadOnly = isReadOnly;
            m_Values = new Dictionary<string, string>();
            foreach (string language in SupportedLanguages)
                m_Values[language] = string.Empty;
            m_Values[c_SystemKey] = string.Empty;
        }

        /// <summary>
        /// An entry read from the database; the system tables hold the system entries.
        /// </summary>
        public LocalizableString(int id, bool isReadOnly)
            : this(false, isReadOnly)
        {
            m_Id = id;
        }

        /// <summary>
        /// The texts by language key; the keys are those of SupportedLanguages and "sys".
        /// </summary>
        public Dictionary<string, string> Values
        {
            get { return m_Values; }
        }

        /// <summary>
        /// The text of the culture's language (its two-letter name), as this[language].
        /// </summary>
        public string this[CultureInfo culture]
        {
            get { return this[culture?.TwoLetterISOLanguageName]; }
            set { this[culture?.TwoLetterISOLanguageName] = value; }
        }

        /// <summary>
        /// The text of a language ("fr", "en", "sys"); null for a language the entry does not have.
        /// </summary>
        public string this[string language]
        {
            get
            {
                string value;
                return language != null && m_Values.TryGetValue(language, out value) ? value : null;
            }
            set
            {
                string old;
                m_Values.TryGetValue(language, out old);
                if (old != value)
                {
                    m_Values[language] = value;
                    NotifyPropertyChanged("Item[]");
                    NotifyPropertyChanged(nameof(Value));
                }
            }
        }

        /// <summary>
        /// The text in the language of the current UI culture; when it is empty, the text of the
        /// first language that has one.
        /// </summary>
        public string Value
        {
            get { return GetValue(CultureInfo.CurrentUICulture); }
            set { this[GetLanguage(CultureInfo.CurrentUICulture)] = value; }
        }

        public string GetValue(CultureInfo culture)
        {
            string value = this[GetLanguage(culture)];
            if (!string.IsNullOrEmpty(value))
                return value;
            return SupportedLanguages.Select(x => this[x]).FirstOrDefault(x => !string.IsNullOrEmpty(x)) ?? this[c_SystemKey];
        }

        private static string GetLanguage(CultureInfo culture)
        {
            string language = (culture ?? CultureInfo.CurrentUICulture).TwoLetterISOLanguageName;
            return SupportedLanguages.Contains(language) ? language : SupportedLanguages[0];
        }

        public int Id
        {
            get { return m_Id; }
            set
            {
                if (m_Id != value)
                {
                    m_Id = value;
                    NotifyPropertyChanged(nameof(Id));
                }
            }
        }

        public int SystemId
        {
            get { return m_SystemId; }
            set
            {
                if (m_SystemId != value || !m_IsSystem)
                {
                    m_SystemId = value;
                    m_IsSystem = true;
                    NotifyPropertyChanged(nameof(SystemId));
                }
            }
        }

        public int Rank
        {
            get { return m_Rank; }
            set
            {
                if (m_Rank != value)
                {
                    m_Rank = value;
                    NotifyPropertyChanged(nameof(Rank));
                }
            }
        }

        public bool IsSystem
        {
            get { return m_IsSystem; }
        }

        public bool IsReadOnly
        {
            get { return m_IsReadOnly; }
        }

        /// <summary>
        /// The validation rules of the entry and their messages (the list editor shows them when
        /// the list is not valid).
        /// </summary>
        public ValidationManager ValidationManager
        {
            get { return m_ValidationManager ?? (m_ValidationManager = new ValidationManager()); }
        }

        private ValidationManager m_ValidationManager;

        /// <summary>
        /// Whether a text changed since it was read or saved.
        /// </summary>
        public bool IsDirty
        {
            get { return m_IsDirty; }
        }

        /// <summary>
        /// Marks the entry as unchanged (after it was read or saved).
        /// </summary>
        public void ResetTracker()
        {
            m_IsDirty = false;
        }

        /// <summary>
        /// Any change but of a read-only entry marks it as changed.
        /// </summary>
        public override void NotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            if (!m_IsReadOnly)
                m_IsDirty = true;
            base.NotifyPropertyChanged(propertyName);
        }

        /// <summary>
        /// Whether the French and English texts are the given ones: both when matchBoth, else either.
        /// </summary>
        public bool IsEqual(string french, string english, bool matchBoth = false, StringComparison comparison = StringComparison.InvariantCultureIgnoreCase)
        {
            bool frenchEqual = string.Equals(this["fr"], french, comparison);
            bool englishEqual = string.Equals(this["en"], english, comparison);
            return matchBoth ? frenchEqual && englishEqual : frenchEqual || englishEqual;
        }

        /// <summary>
        /// Whether the French or the English text is the value.
        /// </summary>
        public bool IsEqual(string value, StringComparison comparison)
        {
            return IsEqual(value, value, false, comparison);
        }

        /// <summary>
        /// Whether the other string has the same text in every language (French and English), and
        /// the same system text too when includeSystemValue.
        /// </summary>
        public bool EqualValues(LocalizableString other, bool includeSystemValue = false)
        {
            return other != null && SupportedLanguages.All(language => string.Equals(this[language], other[language]))
                && (!includeSystemValue || string.Equals(this[c_SystemKey], other[c_SystemKey]));
        }

        public bool IsEqualSystem(string value, StringComparison comparison = StringComparison.InvariantCultureIgnoreCase)
        {
            return string.Equals(this[c_SystemKey], value, comparison);
        }

        /// <summary>
        /// Whether one of the texts (any language, or the system text) is the value.
        /// </summary>
        /// <summary>
        /// Takes the texts of the given languages (the system text too when includeSystemValue);
        /// true when one of them changed.
        /// </summary>
        public bool SetValuesFrom(Dictionary<string, string> values, bool includeSystemValue = false)
        {
            bool changed = false;
            foreach (KeyValuePair<string, string> text in values ?? new Dictionary<string, string>())
            {
                if ((text.Key == c_SystemKey && !includeSystemValue) || this[text.Key] == text.Value)
                    continue;
                this[text.Key] = text.Value;
                changed = true;
            }
            return changed;
        }

        public bool SetValuesFrom(LocalizableString other, bool includeSystemValue = false)
        {
            return other != null && SetValuesFrom(other.Values, includeSystemValue);
        }

        public bool ContainsValue(string value, bool caseSensitive = true)
        {
            StringComparison comparison = caseSensitive ? StringComparison.CurrentCulture : StringComparison.CurrentCultureIgnoreCase;
            return m_Values.Values.Any(x => string.Equals(x, value, comparison));
        }

        public int CompareTo(LocalizableString other)
        {
            if (other == null)
                return 1;
            return string.Compare(Value, other.Value, StringComparison.CurrentCulture);
        }

        public int CompareTo(object obj)
        {
            return CompareTo(obj as LocalizableString);
        }

        public override string ToString()
        {
            return Value;
        }
    }
}
