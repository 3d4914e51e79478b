// Stand-in for the export settings of Stimulsoft.Report.Export (Stimulsoft reporting, not served). The
// stand-in exporters write the report's data as tables; these settings are kept as the program sets them.
namespace Stimulsoft.Report.Export
{
    public enum StiDataExportMode
    {
        Data,
        DataAndHeaders,
        DataAndHeadersFooters,
        AllBands,
    }

    public enum StiImageResolutionMode
    {
        Exactly,
        NoMoreThan,
        Auto,
    }

    public abstract class StiExportSettings
    {
    }

    public class StiPdfExportSettings : StiExportSettings
    {
        public float ImageQuality { get; set; } = 0.75f;

        public float ImageResolution { get; set; } = 100f;

        public StiImageResolutionMode ImageResolutionMode { get; set; } = StiImageResolutionMode.Auto;
    }

    public class StiExcel2007ExportSettings : StiExportSettings
    {
        /// <summary>With Data, the column headers are left out of the sheet.</summary>
        public StiDataExportMode DataExportMode { get; set; } = StiDataExportMode.AllBands;

        public bool ExportObjectFormatting { get; set; } = true;

        public bool ExportPageBreaks { get; set; } = true;
    }

    public class StiWord2007ExportSettings : StiExportSettings
    {
        /// <summary>When set, the report title goes into the page header instead of the body.</summary>
        public bool UsePageHeadersAndFooters { get; set; }
    }
}
