/*
 * Holds the four activity codes a benchmark activity may carry and returns them as one array,
 * built on the first call and reused. EventValidator uses the array to check codes and to list
 * them in its error messages.
 */
using System.Collections.Generic;

namespace OBVATO.MesuroMaitre.DataContracts
{
    public static class ActivityCodes
    {
        public const string ExtraJudicialFee = "XJF";
        public const string JudicialFee = "JF";
        public const string ExtraJudicialOutlay = "XJO";
        public const string JudicialOutlay = "JO";
        private static string[] m_AllCodes;
        public static IEnumerable<string> GetAllCodes()
        {
            if (m_AllCodes == null)
            {
                m_AllCodes = new[] { ExtraJudicialFee, JudicialFee, ExtraJudicialOutlay, JudicialOutlay };
            }
            return m_AllCodes;
        }
    }
}
