using OBVATO.Classes;

namespace OBVATO.Core.Benchmark
{
    /// <summary>
    /// The benchmark analyses that the reports show, by the system id of their report.
    /// </summary>
    public enum BenchmarkAnalysisEnum
    {
        AvgMatterAge = ReportSystemIds.AvgMatterAgeReport,
        AvgMatterValue = ReportSystemIds.AvgMatterValueReport,
        OpenedMatters = ReportSystemIds.OpenedMatterReport
    }
}
