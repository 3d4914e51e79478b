using OBVATO.Core.DataObjects;

namespace OBVATO.Reporting.Builder
{
    /// <summary>
    /// The columns of the invoice trust withdrawals that the report filters on.
    /// </summary>
    public static class InvoiceTrustWithdrawalReportJoin
    {
        public static readonly ReportJoinColumn InvoiceId = new ReportJoinColumn(LedgerEntity.InvoiceTrustWithdrawal, InvoiceTrustWithdrawalAttributes.InvoiceId);
    }
}
