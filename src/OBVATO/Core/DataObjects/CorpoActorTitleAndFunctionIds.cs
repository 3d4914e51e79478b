namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Groups of corporate title system ids (TitleAndFunctionSystemID) that the reports and the
    /// corporate tools treat alike: the titles that administer the legal person as its directors
    /// do, and the titles that hold shares or units as its shareholders do (the titles that the
    /// legal forms let have share transactions).
    /// </summary>
    public static class CorpoActorTitleAndFunctionIds
    {
        public static readonly int[] DirectorAndDerivatives =
        {
            TitleAndFunctionSystemID.Director,
            TitleAndFunctionSystemID.Trustee,
            TitleAndFunctionSystemID.GeneralPartner
        };

        public static readonly int[] ShareholderAndDerivatives =
        {
            TitleAndFunctionSystemID.Shareholder,
            TitleAndFunctionSystemID.Member,
            TitleAndFunctionSystemID.Partner,
            TitleAndFunctionSystemID.GeneralPartner,
            TitleAndFunctionSystemID.SpecialPartner,
            TitleAndFunctionSystemID.NotPartner
        };
    }
}
