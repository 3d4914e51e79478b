// Stand-in for Stimulsoft.Report.StiOptions (Stimulsoft reporting, not served): engine-wide options.
namespace Stimulsoft.Report
{
    public static class StiOptions
    {
        public static class Engine
        {
            /// <summary>The assemblies that a report template's code is built against unless it names its own.</summary>
            public static string[] ReferencedAssemblies { get; set; } = { "System.Dll", "System.Data.Dll", "Stimulsoft.Report.Dll" };
        }
    }

    public enum StiExportFormat
    {
        Pdf,
        Excel2007,
        Word2007,
    }
}
