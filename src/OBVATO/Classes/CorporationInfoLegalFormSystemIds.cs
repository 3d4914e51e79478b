namespace OBVATO.Classes
{
    /// <summary>
    /// System ids of the corporate legal form list (CorporationInfo.LegalForm), the ids that the data
    /// schema gives its items (OBVATO.Core.DataObjects.CorporateLegalFormSystemIds): used as switch cases.
    /// </summary>
    public static class CorporationInfoLegalFormSystemIds
    {
        public const int Corporation = 0;
        public const int NonProfit = 1;
        public const int Cooperative = 2;
        public const int PartnershipSENC = 3;
        public const int PartnershipSEC = 4;
        public const int TrustAffiliated = 5;
        public const int Association = 6;
        public const int SyndicateCopropriété = 7;
        /// <summary>The "other" legal form.</summary>
        public const int Undefined = 8;
    }
}
