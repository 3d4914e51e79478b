using System;
using System.Globalization;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The language of an actor or a matter, by its two-letter code ("fr", "en"); ToString() gives
    /// the code, which is what the column holds.
    /// </summary>
    public class JCLanguage : IEquatable<JCLanguage>
    {
        private readonly string m_Code;

        public JCLanguage(string code)
        {
            m_Code = (code ?? string.Empty).Trim().ToLowerInvariant();
        }

        public string Code
        {
            get { return m_Code; }
        }

        /// <summary>
        /// The language's name in the current UI language, e.g. "French" or "français".
        /// </summary>
        public string Name
        {
            get
            {
                if (string.IsNullOrEmpty(m_Code))
                    return string.Empty;
                try
                {
                    string name = new CultureInfo(m_Code).NativeName;
                    return CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == m_Code ? name : new CultureInfo(m_Code).DisplayName;
                }
                catch (CultureNotFoundException)
                {
                    return m_Code;
                }
            }
        }

        public override string ToString()
        {
            return m_Code;
        }

        public bool Equals(JCLanguage other)
        {
            return other != null && m_Code == other.m_Code;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as JCLanguage);
        }

        public override int GetHashCode()
        {
            return m_Code.GetHashCode();
        }
    }
}
