namespace OBVATO.Core.BusinessTools.Ledger
{
    /// <summary>
    /// The system ids of the activity definitions of the activities an invoice generates (and its
    /// cancellation deletes): the adjustments of the work in progress and the hours given free.
    /// </summary>
    public enum SystemActivityDefinitionEnum
    {
        AdjustedWIP = 12,
        ReversedWIP = 13,
        FreeHour = 14,
        FreeReservedMatter = 15,
    }
}
