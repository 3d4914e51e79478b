using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using OBVATO.Core.Types;

namespace OBVATO.ValriRio.Fields
{
    /// <summary>
    /// The options of a merge field, read from and written back to its field code:
    /// "MERGEFIELD TAG \sw value \sw "value with spaces" ...". The first word is the keyword (it may
    /// be left out), the second the field tag, then two-letter switches, each followed by its value
    /// (quoted when it holds a space or is empty). "\si" and "\sr" are the intervenor and
    /// representative selections that ACCORD_ markers write as "-si-" and "-sr-". Switches this
    /// class does not know are kept and written back unchanged.
    /// </summary>
    public class JDFieldOption : IFieldOption, INotifyPropertyChanged
    {
        #region Switch names
        protected const string c_FormatAddress = "fa";
        protected const string c_FormatName = "fn";
        protected const string c_FormatDate = "fd";
        protected const string c_NumFormat = "nf";
        protected const string c_SelectedPhone = "sp";
        protected const string c_SelectedAddress = "sa";
        protected const string c_SelectedEmail = "se";
        protected const string c_SelectedId = "sd";
        protected const string c_SelectedIntervenor = "si";
        protected const string c_SelectedIntervenorRep = "sr";
        protected const string c_SelectedContact = "sc";
        protected const string c_SelectedClassification = "cl";
        protected const string c_SelectedMatterCustom = "mc";
        protected const string c_SelectedMatterCustomTable = "mt";
        protected const string c_SelectedCorpoTitle = "ct";
        protected const string c_SelectedCorpoFunction = "cf";
        protected const string c_SelectedRegistry = "rg";
        protected const string c_CaseOption = "ca";
        protected const string c_LineFeed = "lf";
        #endregion

        private readonly List<KeyValuePair<string, string>> m_Switches = new List<KeyValuePair<string, string>>();
        private string m_Tag;

        #region Constructors
        public JDFieldOption()
        {
        }

        /// <summary>
        /// Reads a field code; null or blank leaves every option empty.
        /// </summary>
        public JDFieldOption(string code)
        {
            Parse(code);
        }
        #endregion

        /// <summary>
        /// The first word of the code that this kind of field writes.
        /// </summary>
        protected virtual string Keyword { get { return "MERGEFIELD"; } }

        public event PropertyChangedEventHandler PropertyChanged;

        #region Field code
        /// <summary>
        /// The field tag (code of the JDField), e.g. "MAT_Nom".
        /// </summary>
        public string Tag
        {
            get { return m_Tag ?? string.Empty; }
            set
            {
                if (m_Tag == value) return;
                m_Tag = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The whole field code: " KEYWORD TAG \sw value ... ", spaces around as Word writes it.
        /// </summary>
        public string Code
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                sb.Append(' ').Append(Keyword).Append(' ').Append(Tag);
                foreach (KeyValuePair<string, string> sw in m_Switches)
                {
                    sb.Append(" \\").Append(sw.Key);
                    if (sw.Value != null) sb.Append(' ').Append(Quote(sw.Value));
                }
                sb.Append(' ');
                return sb.ToString();
            }
        }

        public override string ToString()
        {
            return Code;
        }

        private void Parse(string code)
        {
            List<string> tokens = Tokenize(code);
            int i = 0;
            // The keyword is optional, so a bare tag ("Nom") reads the same as "MERGEFIELD Nom".
            if (i < tokens.Count && IsKeyword(tokens[i])) i++;
            if (i < tokens.Count && !IsSwitch(tokens[i])) m_Tag = tokens[i++];
            while (i < tokens.Count)
            {
                string token = tokens[i++];
                if (!IsSwitch(token)) continue;
                string name = token.Substring(1);
                string value = null;
                if (i < tokens.Count && !IsSwitch(tokens[i])) value = tokens[i++];
                SetRaw(name, value);
            }
        }

        private bool IsKeyword(string token)
        {
            return token.Equals(Keyword, StringComparison.OrdinalIgnoreCase)
                || token.Equals("MERGEFIELD", StringComparison.OrdinalIgnoreCase);
        }

        private static bool IsSwitch(string token)
        {
            return token.Length > 1 && token[0] == '\\' && !token.Contains('"');
        }

        /// <summary>
        /// Splits on blanks; a value between double quotes is one token ("" inside it is a quote).
        /// </summary>
        private static List<string> Tokenize(string code)
        {
            List<string> tokens = new List<string>();
            if (string.IsNullOrWhiteSpace(code)) return tokens;

            int pos = 0;
            while (pos < code.Length)
            {
                while (pos < code.Length && char.IsWhiteSpace(code[pos])) pos++;
                if (pos >= code.Length) break;

                StringBuilder sb = new StringBuilder();
                if (code[pos] == '"')
                {
                    pos++;
                    while (pos < code.Length)
                    {
                        if (code[pos] == '"')
                        {
                            if (pos + 1 < code.Length && code[pos + 1] == '"') { sb.Append('"'); pos += 2; continue; }
                            pos++;
                            break;
                        }
                        sb.Append(code[pos++]);
                    }
                }
                else
                {
                    while (pos < code.Length && !char.IsWhiteSpace(code[pos])) sb.Append(code[pos++]);
                }
                tokens.Add(sb.ToString());
            }
            return tokens;
        }

        private static string Quote(string value)
        {
            if (value.Length > 0 && !value.Any(c => char.IsWhiteSpace(c) || c == '"' || c == '\\')) return value;
            return "\"" + value.Replace("\"", "\"\"") + "\"";
        }
        #endregion

        #region Switch storage
        private void SetRaw(string name, string value)
        {
            int index = m_Switches.FindIndex(x => x.Key.Equals(name, StringComparison.OrdinalIgnoreCase));
            if (index >= 0) m_Switches[index] = new KeyValuePair<string, string>(m_Switches[index].Key, value);
            else m_Switches.Add(new KeyValuePair<string, string>(name, value));
        }

        /// <summary>
        /// The value of a switch, null when the code does not have it.
        /// </summary>
        protected string GetSwitch(string name)
        {
            int index = m_Switches.FindIndex(x => x.Key.Equals(name, StringComparison.OrdinalIgnoreCase));
            return index >= 0 ? (m_Switches[index].Value ?? string.Empty) : null;
        }

        /// <summary>
        /// Sets a switch; null removes it from the code (an empty value is kept, written "").
        /// </summary>
        protected void SetSwitch(string name, string value, [CallerMemberName] string propertyName = null)
        {
            string old = GetSwitch(name);
            if (value == null) m_Switches.RemoveAll(x => x.Key.Equals(name, StringComparison.OrdinalIgnoreCase));
            else SetRaw(name, value);
            if (old != value) OnPropertyChanged(propertyName);
        }

        protected int? GetIntSwitch(string name)
        {
            int value;
            return int.TryParse(GetSwitch(name), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : (int?)null;
        }

        protected void SetIntSwitch(string name, int? value, [CallerMemberName] string propertyName = null)
        {
            SetSwitch(name, value.HasValue ? value.Value.ToString(CultureInfo.InvariantCulture) : null, propertyName);
        }

        /// <summary>
        /// A yes/no switch: "1" or "0"; a switch written with no value counts as yes.
        /// </summary>
        protected bool? GetBoolSwitch(string name)
        {
            string value = GetSwitch(name);
            if (value == null) return null;
            return value.Length == 0 || value == "1" || value.Equals("true", StringComparison.OrdinalIgnoreCase);
        }

        protected void SetBoolSwitch(string name, bool? value, [CallerMemberName] string propertyName = null)
        {
            SetSwitch(name, value.HasValue ? (value.Value ? "1" : "0") : null, propertyName);
        }

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        #region Options
        public string FormatAddressValue { get { return GetSwitch(c_FormatAddress); } set { SetSwitch(c_FormatAddress, value); } }
        public string FormatNameValue { get { return GetSwitch(c_FormatName); } set { SetSwitch(c_FormatName, value); } }
        /// <summary>
        /// A named format ("Std", "Text", "ieme") or a .NET format between double quotes.
        /// </summary>
        public string FormatDateValue { get { return GetSwitch(c_FormatDate); } set { SetSwitch(c_FormatDate, value); } }
        /// <summary>
        /// Empty for the field's own default, "Text", or a .NET format between double quotes.
        /// </summary>
        public string NumFormat { get { return GetSwitch(c_NumFormat); } set { SetSwitch(c_NumFormat, value); } }
        public string SelectedPhoneValue { get { return GetSwitch(c_SelectedPhone); } set { SetSwitch(c_SelectedPhone, value); } }
        public string SelectedAddressValue { get { return GetSwitch(c_SelectedAddress); } set { SetSwitch(c_SelectedAddress, value); } }
        public string SelectedEmailValue { get { return GetSwitch(c_SelectedEmail); } set { SetSwitch(c_SelectedEmail, value); } }
        public string SelectedIdValue { get { return GetSwitch(c_SelectedId); } set { SetSwitch(c_SelectedId, value); } }
        public string SelectedIntervenorStatus { get { return GetSwitch(c_SelectedIntervenor); } set { SetSwitch(c_SelectedIntervenor, value); } }
        public string SelectedIntervenorRepStatus { get { return GetSwitch(c_SelectedIntervenorRep); } set { SetSwitch(c_SelectedIntervenorRep, value); } }
        public string SelectedContactRole { get { return GetSwitch(c_SelectedContact); } set { SetSwitch(c_SelectedContact, value); } }
        public string SelectedClassificationDefinition { get { return GetSwitch(c_SelectedClassification); } set { SetSwitch(c_SelectedClassification, value); } }
        public string SelectedMatterCustom { get { return GetSwitch(c_SelectedMatterCustom); } set { SetSwitch(c_SelectedMatterCustom, value); } }
        public string SelectedMatterCustomTableKey { get { return GetSwitch(c_SelectedMatterCustomTable); } set { SetSwitch(c_SelectedMatterCustomTable, value); } }
        public string SelectedCorpoTitle { get { return GetSwitch(c_SelectedCorpoTitle); } set { SetSwitch(c_SelectedCorpoTitle, value); } }
        public string SelectedCorpoFunction { get { return GetSwitch(c_SelectedCorpoFunction); } set { SetSwitch(c_SelectedCorpoFunction, value); } }
        /// <summary>
        /// The register an individual register field reads ("bu" and others).
        /// </summary>
        public string SelectedRegistry { get { return GetSwitch(c_SelectedRegistry); } set { SetSwitch(c_SelectedRegistry, value); } }
        /// <summary>
        /// The text that replaces each line break of the value; null keeps the line breaks.
        /// </summary>
        public string LineFeed { get { return GetSwitch(c_LineFeed); } set { SetSwitch(c_LineFeed, value); } }

        public CaseOptionEnum CaseOption
        {
            get
            {
                int? value = GetIntSwitch(c_CaseOption);
                return value.HasValue && Enum.IsDefined(typeof(CaseOptionEnum), value.Value) ? (CaseOptionEnum)value.Value : CaseOptionEnum.None;
            }
            set { SetIntSwitch(c_CaseOption, value == CaseOptionEnum.None ? (int?)null : (int)value); }
        }
        #endregion

        /// <summary>
        /// The text that replaces the field: the value as text, with the case option applied.
        /// Null gives an empty string.
        /// </summary>
        public string GetResult(object replaceBy)
        {
            string text = replaceBy == null || replaceBy is DBNull ? string.Empty : Convert.ToString(replaceBy, CultureInfo.CurrentCulture);
            if (string.IsNullOrEmpty(text)) return string.Empty;

            CultureInfo culture = CultureInfo.CurrentCulture;
            switch (CaseOption)
            {
                case CaseOptionEnum.Caps:
                    return culture.TextInfo.ToTitleCase(text.ToLower(culture));
                case CaseOptionEnum.FirstCap:
                    return text.Substring(0, 1).ToUpper(culture) + text.Substring(1).ToLower(culture);
                case CaseOptionEnum.Upper:
                    return text.ToUpper(culture);
                case CaseOptionEnum.Lower:
                    return text.ToLower(culture);
                default:
                    return text;
            }
        }
    }
}
