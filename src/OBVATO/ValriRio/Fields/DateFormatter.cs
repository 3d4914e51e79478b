/*
 * Formats an optional date for a document field as words, an ordinal-day form, a custom .NET date
 * format, or a default pattern chosen from the current culture.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Utilities.Extensions;
using System;
using System.Globalization;
using OBVATO.Core.Types;
using OBVATO.Utilities;

namespace OBVATO.ValriRio.Fields
{
    public class DateFormatter : IFieldFormatter
    {
        #region Constructor
        public DateFormatter(DateTime? date, string defFormat = "", Context context = null)
        {
            m_Context = context;
            m_Date = date;
            if (string.IsNullOrWhiteSpace(defFormat))
            {
                // The default is picked once, at construction, from the current culture's
                // language. French gets day, full month name and four-digit year, and any other
                // language gets month name, two-digit day, a comma and the year. Month names
                // follow the culture in effect when the date is formatted.
                if (CultureInfo.CurrentCulture.TwoLetterISOLanguageName.Equals("fr", StringComparison.OrdinalIgnoreCase))
                    m_DefaultFormat = "d MMMM yyyy";
                else
                    m_DefaultFormat = "MMMM dd, yyyy";
            }
            else
                m_DefaultFormat = defFormat;
        }
        #endregion

        #region Private properties
        private Context m_Context { get; set; }
        private DateTime? m_Date { get; set; }
        private string m_DefaultFormat { get; set; }
        #endregion

        #region Public methods
        /// <summary>
        /// Retourne la valeur du document à partir du contexte
        /// fieldInfo contient les options de formatages
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        public string GetValue(JDFieldOption info)
        {
            string result = "";
            if (m_Date.HasValue)
            {
                if (!string.IsNullOrEmpty(info.FormatDateValue))
                {
                    try
                    {
                        // STD leaves the result empty so that the default pattern below applies.
                        if (info.FormatDateValue.ToUpper() == "STD")
                        {
                            //use default
                        }
                        else if (info.FormatDateValue.ToUpper() == "TEXT")
                        {
                            result = DateToFullLetter.Convert(m_Date.Value);
                        }
                        else if (info.FormatDateValue.ToUpper() == "IEME")
                        {
                            result = DateToFullLetter.JourIeme(m_Date.Value);
                        }
                        else
                        {
                            // Any other value is used as a custom DateTime format string; one that
                            // throws is absorbed by the empty catch.
                            result = m_Date.Value.ToString(info.FormatDateValue);
                        }
                    }
                    catch { }
                }

                // Empty output from any branch, including STD or a failed format, falls back to
                // m_DefaultFormat.
                if (string.IsNullOrEmpty(result))
                    result = m_Date.Value.ToString(m_DefaultFormat);
            }

            // A null date yields an empty string, which is still passed to info.GetResult.
            return info.GetResult(result);
        }

        public override string ToString()
        {
            if (m_Date.HasValue)
                return m_Date.Value.ToString(m_DefaultFormat);
            else
                return "";
        }
        #endregion
    }
}
