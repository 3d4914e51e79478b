/*
 * Pairs a corporation status code with French and English descriptions and picks one according to
 * the context's language.
 */
using OBVATO.Core.DataObjects;
using System;
using System.Collections.Generic;

namespace OBVATO.RENBEDOR
{
    public class JCESCIRCorporationStatus
    {
        private String m_Code;
        private Dictionary<String, String> m_Names;
        private Context m_Context;
        public JCESCIRCorporationStatus(String Code, String DescFR, String DescEN, Context context)
        {
            m_Code = Code;
            m_Names = new Dictionary<String, String>();
            m_Names.Add("fr", DescFR);
            m_Names.Add("en", DescEN);
            m_Context = context;
        }

        public String Code
        {
            get
            {
                return m_Code;
            }
        }

        public Dictionary<String, String> Names
        {
            get
            {
                return m_Names;
            }
        }

        /// <summary>
        /// Name uses the two-letter language of Context.Culture as the key, so a fr-CA culture
        /// gives the French description. With no Context it returns an empty string. For a language
        /// other than fr or en, TryGetValue leaves name null, so null is returned.
        /// </summary>
        public String Name
        {
            get
            {
                String name = String.Empty;
                if (Names != null && Context != null)
                    Names.TryGetValue(Context.Culture.TwoLetterISOLanguageName, out name);
                return name;
            }
        }

        public Context Context
        {
            get
            {
                return m_Context;
            }
        }
    }
}
