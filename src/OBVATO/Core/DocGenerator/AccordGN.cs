/*
 * Turns grammatical codes into a number and gender pair, and GetCode turns that pair back into a
 * two-letter code such as "SM" or "PF".
 */
using System;
using System.Linq;

namespace OBVATO.Core.DocGenerator
{
    public class AccordGN
    {
        public AccordGN(params string[] codes)
        {
            // With no codes, or one code whose length is not 2, both flags stay false, which gives
            // "SM".
            if (codes == null || codes.Length == 0)
            {

            }
            else if (codes.Length == 1 && codes[0].Length == 2)
            {
                var value = codes[0].ToUpper();
                m_isPlural = value.Contains("P");
                m_isFeminine = value.Contains("F");
            }
            else if (codes.Length > 1)
            {
                // Several codes always give plural and give feminine only if every code has an F,
                // so "SF","PF" gives "PF" while "SF","SM" gives "PM".
                m_isPlural = true;
                m_isFeminine = codes.All(x => x.ToUpper().Contains("F"));
            }
        }

        public string GetCode()
        {
            return $"{(m_isPlural ? "P" : "S")}{(m_isFeminine ? "F" : "M")}";
        }

        public bool IsPlural => m_isPlural;
        public bool IsSingular => !m_isPlural;
        public bool IsFeminine => m_isFeminine;
        public bool IsMasculine => !m_isFeminine;

        private bool m_isPlural;
        private bool m_isFeminine;

    }
}
