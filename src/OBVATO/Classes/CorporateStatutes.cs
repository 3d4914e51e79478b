namespace OBVATO.Classes
{
    /// <summary>
    /// System ids of the Quebec statutes of the corpo_legal_system string list, as the corporate
    /// schema creates them: 0 Business Corporations Act (S-31.1), 1 Companies Act (C-38),
    /// 4 Companies Act, Part IA. Constants, for switch cases.
    /// </summary>
    public static class CorporateStatutes
    {
        public const int QCBusinessCorporationAct = 0;
        public const int QCCompaniesAct = 1;
        public const int QC1977CompaniesAct = 4;
    }
}
