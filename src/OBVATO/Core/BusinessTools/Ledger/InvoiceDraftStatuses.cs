namespace OBVATO.Core.BusinessTools.Ledger
{
    /// <summary>
    /// The system ids of the items of the invoice draft statuses (created by ledger schema 1.26).
    /// </summary>
    public enum InvoiceDraftStatuses
    {
        Draft = 1,
        Confirmed = 2,
        Rejected = 3
    }
}
