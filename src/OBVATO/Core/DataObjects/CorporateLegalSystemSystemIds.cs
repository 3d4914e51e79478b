using System.Linq;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The system ids of the legal systems of the corporations (strings of the corpo_legal_system
    /// list, as the schema steps create them: Data_JEContentieux_Schema_1_0 and 1_28,
    /// CorporateSchema_1_17_Migrate), grouped by the province whose law they are.
    /// </summary>
    public static class CorporateLegalSystemSystemIds
    {
        // 0 Business Corporations Act (S-31.1), 1 Companies Act (C-38), 4 and 5 its parts IA and III,
        // 6, 8, 9, 10 and 15 the Civil Code (general and limited partnerships, association, trust,
        // syndicate of co-owners), 12 trust companies and savings companies, 14 cooperatives.
        private static readonly int[] s_Quebec = { 0, 1, 4, 5, 6, 8, 9, 10, 12, 14, 15 };

        // 7 Business Corporations Act, 16 Partnerships Act, 17 Limited Partnerships Act.
        private static readonly int[] s_Ontario = { 7, 16, 17 };

        public static bool IsQuebec(int systemId)
        {
            return s_Quebec.Contains(systemId);
        }

        public static bool IsOntario(int systemId)
        {
            return s_Ontario.Contains(systemId);
        }
    }
}
