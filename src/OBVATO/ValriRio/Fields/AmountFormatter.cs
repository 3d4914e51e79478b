/*
 * Formats an optional decimal amount for a document field, either as words or with a .NET numeric
 * format string, falling back to a default format.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Utilities.Extensions;
using System;
using OBVATO.Core.Types;
using OBVATO.Utilities;

namespace OBVATO.ValriRio.Fields
{
    public class AmountFormatter : IFieldFormatter
    {
        #region Constructor
        public AmountFormatter(decimal? amount, string defFormat = "", Context context = null)
        {
            m_Context = context;
            m_Amount = amount;
            // A blank default becomes "0.##", which gives at most two decimals with trailing zeros
            // dropped; for example, 3.456 gives "3.46" and 12.50 gives "12.5".
            m_DefaultFormat = string.IsNullOrWhiteSpace(defFormat) ? "0.##" : defFormat;
        }
        #endregion

        #region Private properties
        private Context m_Context { get; set; }
        private decimal? m_Amount { get; set; }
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
            if (m_Amount.HasValue)
            {
                if (!string.IsNullOrEmpty(info.NumFormat))
                {
                    try
                    {
                        if (info.NumFormat.ToUpper() == "TEXT")
                        {
                            // TEXT converts only the integer part, because the cast truncates
                            // toward zero, so 12.75 is spelled as 12; an amount outside the int
                            // range throws OverflowException, which the empty catch absorbs.
                            result = NumberToFullLetter.Convert((int)m_Amount.Value);
                        }
                        else
                        {
                            result = m_Amount.Value.ToString(info.NumFormat);
                        }
                    }
                    catch { }
                }

                // Any exception or empty output from the requested format leaves the result empty,
                // so the default format is used instead.
                if (string.IsNullOrEmpty(result))
                {
                    result = m_Amount.Value.ToString(m_DefaultFormat);
                }
            }
            // The text is returned as it is, without going through info.GetResult; a null amount
            // yields an empty string.
            return result;
        }

        public override string ToString()
        {
            if (m_Amount.HasValue)
                return m_Amount.Value.ToString(m_DefaultFormat);
            else
                return "";
        }
        #endregion
    }
}
