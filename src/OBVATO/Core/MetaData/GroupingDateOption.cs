namespace OBVATO.Core.MetaData
{
    public enum GroupingDateOption
    {
        /// <summary>
        /// Chooses which date is used when grouping by date.
        /// </summary>
        InvoiceDate,
        LastActivityDate,

        // Other names callers give the same values: the invoice date, or the date of the fees
        // (the transactions) themselves.
        Invoice = InvoiceDate,
        Fee = LastActivityDate,
        TransactionDate = LastActivityDate,
    }

    /// <summary>
    /// Each member's display text comes from CoreStrings under the given resource key.
    /// </summary>
    public enum PeriodictyType
    {
        [Utilities.LocalizableDescription("TxtDaily", typeof(CoreStrings))]
        Daily,

        [Utilities.LocalizableDescription("TxtWeekly", typeof(CoreStrings))]
        Weekly,

        [Utilities.LocalizableDescription("TxtMonthly", typeof(CoreStrings))]
        Monthly,

        [Utilities.LocalizableDescription("TxtAnnual", typeof(CoreStrings))]
        Annual,

        // No type chosen yet (a new template or recurrence): Create knows only the four kinds
        // above, so the callers' default starts daily, as default(PeriodictyType) does.
        [Utilities.LocalizableDescription("TxtDaily", typeof(CoreStrings))]
        None = Daily,

        // Other names callers give the same values (with the same label, whichever name ToString gives).
        [Utilities.LocalizableDescription("TxtDaily", typeof(CoreStrings))]
        Days = Daily,
        [Utilities.LocalizableDescription("TxtDaily", typeof(CoreStrings))]
        OneTimeOnly = None,
    }

    /// <summary>
    /// Display names are resolved from CoreStrings; the members' order gives their integer values,
    /// so they must not be reordered.
    /// </summary>
    public enum TrustAccountType
    {
        [Utilities.LocalizableDescription("TrustAccountTypeGeneral", typeof(CoreStrings))]
        General,

        [Utilities.LocalizableDescription("TrustAccountTypeParticular", typeof(CoreStrings))]
        Particular,

        // The two sides of a trust account pair that GLAccountModel checks: a liability trust
        // account must be linked to an asset trust account (values follow Particular).
        Liability = 2,
        Asset = 3,
    }
}
