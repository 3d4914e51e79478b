namespace OBVATO.Core.MetaData
{
    public enum GroupingDateOption
    {
        /// <summary>
        /// Chooses which date is used when grouping by date.
        /// </summary>
        InvoiceDate,
        LastActivityDate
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
        Annual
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
    }
}
