namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The SystemId of the IdNumberDescriptor of each number a moral actor can hold (compared with
    /// IdNumberDescriptor.SystemId). The values are stored: a number keeps its value, a new one
    /// takes the next free value. BTFormData also finds them by field name (public const int).
    /// BTTax uses -1 for "no number", so the values start at 0.
    /// </summary>
    public static class MoralActorIdNumbersSystemIds
    {
        /// <summary>GST / HST registration number.</summary>
        public const int TPS = 0;
        /// <summary>Quebec sales tax registration number.</summary>
        public const int TVQ = 1;
        /// <summary>Federal corporation number (Corporations Canada).</summary>
        public const int FederalCorpoNumber = 2;
        /// <summary>Federal business number (CRA).</summary>
        public const int FederalEnterpriseNumber = 3;
        /// <summary>Code of the company in the H33 exchange format.</summary>
        public const int H33CodeNumber = 4;
        /// <summary>Quebec enterprise number (NEQ).</summary>
        public const int QuebecEnterpriseNumber = 5;
        public const int OntarioEnterpriseNumber = 6;
        public const int AlbertaEnterpriseNumber = 7;
        public const int BCEnterpriseNumber = 8;
        public const int ManitobaEnterpriseNumber = 9;
        public const int NBEnterpriseNumber = 10;
        public const int NewfoundlandEnterpriseNumber = 11;
        public const int NovaScotiaEnterpriseNumber = 12;
        public const int NunavutEnterpriseNumber = 13;
        public const int NTEnterpriseNumber = 14;
        public const int PEIEnterpriseNumber = 15;
        public const int SaskatchewanEnterpriseNumber = 16;
        public const int YukonEnterpriseNumber = 17;
    }
}
