using System.IO;
using OBVATO.Core.DocGenerator.DataObjects;
using OBVATO.Reporting;
using OBVATO.Reporting.Builder;
using OBVATO.Reporting.Templates;
using OBVATO.Tests.Support;

namespace OBVATO.Tests.Reporting
{
    internal static class ReportExport
    {
        /// <summary>
        /// The report exported as PDF through ReportingFacade, with a template of its own in the
        /// firm's report model folder; the shown strings of its pages, joined by '|'.
        /// </summary>
        public static string Pdf(FirmReportTests.Firm firm, BaseReport report)
        {
            File.WriteAllText(Path.Combine(firm.TemplateFolder, report.DataName + ".mrt"), "<StiSerializer><ReportName>" + report.DataName + "</ReportName></StiSerializer>");
            report.TemplateRef = new ReportTemplate(firm.Context) { SystemId = report.GetReportSystemId(), Filename = report.DataName + ".mrt" };
            string pdf = Path.Combine(firm.Folder, report.DataName + ".pdf");
            new ReportingFacade().ExportPDFDocument(firm.Context, (IReportBuilder)report, pdf);
            return string.Join("|", PdfPages.Texts(pdf, out _));
        }
    }
}
