namespace OBVATO.Reporting
{
    /// <summary>
    /// The views of the reports (ReportTemplate.ViewSystemId): a report that offers several views of its
    /// data (GetReportViewSystemId) names each with one of these, and its templates carry the same id.
    /// None is the report's own template.
    /// </summary>
    public enum ReportViewSystemType
    {
        None = 0,

        // Receivables aging and provisions
        ARAging = 1,
        ARAgingCreditor = 2,
        ARAgingPayor = 3,
        Provision = 4,

        // Work in progress, by billing state of the activities
        UnInvoicedOnlyDateDetailView = 5,
        InvoicedOnlyDateDetailView = 6,
        PostedOnlyDateDetailView = 7,
        UnPostedOnlyDateDetailView = 8,

        // Work in progress aging
        AttorneyMatterAgingReport = 9,
        MatterAgingWithValueReport = 10,
        CreditLimitReport = 11,
        MatterAgingReport = 12,

        // Time log
        ReportTECByBudgetUnit = 13,
        ReportTECByFileAging = 14,
        ReportTECByMatter = 15,
        ReportTECByUser = 16,

        // Work in progress of an employee
        TEC_Matter_Activity_Employee_In_Progress_Detail = 17,
        TEC_Matter_Activity_Employee_Recovery_Detail = 18,
    }
}
