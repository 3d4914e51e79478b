namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// System ids of the corporate titles (classification TitlesAndFunctions) that the schema
    /// creates. A title's own functions take the ids of its thousand (Director 1 -> 1000-1006,
    /// Officer 2 -> 2000-2003, Member 4 -> 4000, Beneficiary 6 -> 6000-6003, Partner 7 -> 7000-7002).
    /// The values are stored: never change them.
    /// </summary>
    public static class TitleAndFunctionSystemID
    {
        public const int Director = 1;
        public const int Officer = 2;
        public const int Shareholder = 3;
        public const int Member = 4;
        public const int Trustee = 5;
        public const int Beneficiary = 6;
        public const int Partner = 7;
        public const int GeneralPartner = 8;
        public const int NotPartner = 9;
        public const int SpecialPartner = 10;
    }
}
