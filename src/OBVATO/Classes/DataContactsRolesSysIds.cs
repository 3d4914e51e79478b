namespace OBVATO.Classes
{
    /// <summary>
    /// System ids of the contact_role string list (the values of ContactRoleSystemIds) that the
    /// enterprise registry's contact codes map to: CU curator, FI trustee, LI liquidator, SQ
    /// sequestrator, SY trustee in bankruptcy; any other code is Undefined (Other).
    /// </summary>
    public static class DataContactsRolesSysIds
    {
        public const int Custodian = 0;
        public const int Attorney = 1;
        public const int Liquidator = 2;
        public const int Valuator = 3;
        public const int TrusteeInBankruptcy = 4;
        public const int Undefined = 5;
    }
}
