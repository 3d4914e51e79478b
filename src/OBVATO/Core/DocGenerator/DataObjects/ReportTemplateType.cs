namespace OBVATO.Core.DocGenerator.DataObjects
{
    /// <summary>
    /// The kinds of report template (the stored Type of a ReportTemplate): a report proper, or an
    /// advanced analysis.
    /// </summary>
    public static class ReportTemplateType
    {
        public const int Report = 0;
        public const int AdvancedAnalysis = 1;
    }
}
