namespace OBVATO.Classes
{
    /// <summary>
    /// Holds the shared sentinel meaning no id; it is -1 so that it cannot collide with any table
    /// here, whose ids start at 0 or 1.
    /// </summary>
    public static class StandardSystemIds
    {
        public static readonly int None = -1;
    }

    /// <summary>
    /// Billing modes of a file. The values are compared by number in the helpers below, so changing
    /// one changes every classification that uses it.
    /// </summary>
    public static class PricingModeIds
    {
        /// <summary>
        /// Pas facturable
        /// </summary>
        public static readonly int NonBillable                = 0;

        /// <summary>
        /// Taux forfaitaire
        /// </summary>
        public static readonly int FlatRate                   = 1;

        /// <summary>
        /// Taux horaire
        /// </summary>
        public static readonly int HourlyRate                 = 2;

        /// <summary>
        /// Aide juridique
        /// </summary>
        public static readonly int LegalAid                   = 3;

        /// <summary>
        /// Pro-Bono [Excluant dépenses]
        /// </summary>
        public static readonly int ProbonoExludeOutlay        = 4;

        /// <summary>
        /// Pro-Bono [Incluant dépenses]
        /// </summary>
        public static readonly int ProbonoWithOutlay          = 5;

        /// <summary>
        /// Indique si l'id sélectionné représente soit :
        ///     * ProbonoExludeOutlay
        ///     * ProbonoWithOutlay
        /// </summary>
        /// <param name="id"></param>
        public static bool IsProbono(int id)
        {
            // Both pro-bono modes count, whether or not outlays are included.
            return (id == ProbonoExludeOutlay
                    || id == ProbonoWithOutlay);
        }

        /// <summary>
        /// Indique si l'id sélectionné représente soit :
        ///     * FlatRate
        ///     * HourlyRate
        ///     * LegalAid
        /// </summary>
        /// <param name="id"></param>
        public static bool IsInvoicable(int id)
        {
            // Legal aid is treated as invoicable along with flat and hourly rates; the pro-bono
            // modes are not, yet they are not reported as non-invoicable either.
            return (id == FlatRate
                    || id == HourlyRate
                    || id == LegalAid);
        }

        /// <summary>
        /// Indique si l'id sélectionné représente soit :
        ///     * NonBillable
        /// </summary>
        /// <param name="id"></param>
        public static bool IsNotInvoicable(int id)
        {
            // Only NonBillable gives true here, so an id for which both IsInvoicable and
            // IsNotInvoicable are false is a pro-bono mode or an unknown id.
            return (id == NonBillable);
        }

        /// <summary>
        /// Indique si l'id sélectionné représente soit :
        ///     * FlatRate
        ///     * LegalAid
        /// </summary>
        /// <param name="id"></param>
        public static bool IsFlatRate(int id)
        {
            // Legal aid is billed like a flat rate, so it returns true here too.
            return (id == FlatRate
                    || id == LegalAid);
        }
    }

    /// <summary>
    /// Actor property ids start at 0, unlike most tables here, which start at 1.
    /// </summary>
    public static class ActorPropIds
    {
        public static readonly int Lawyer             = 0;
        public static readonly int TransfertToOutlook = 1;
        public static readonly int Bank               = 2;
        public static readonly int AccountingFirm     = 3;
        public static readonly int LawFirm            = 4;
        public static readonly int BarreauId          = 5;
        public static readonly int Accountant         = 6;
        public static readonly int Banker             = 7;
        public static readonly int Client             = 8;
        public static readonly int Supplier           = 9;
        public static readonly int Employee           = 10;
    }
}
