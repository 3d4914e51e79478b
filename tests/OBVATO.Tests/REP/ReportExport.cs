using System;
using System.IO;
using OBVATO.Core;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.DataObjects;
using OBVATO.Core.Utils;
using OBVATO.Reporting;
using OBVATO.Reporting.Builder;
using OBVATO.Reporting.Templates;
using OBVATO.Tests.PDF;

namespace OBVATO.Tests.REP
{
    /// <summary>
    /// A report exported as the report screens export it: its template (a file in the firm's report
    /// model folder), then ReportingFacade's PDF export; the text of the PDF's pages.
    /// </summary>
    internal sealed class ReportExport : IDisposable
    {
        private readonly string m_Server = Path.Combine(Path.GetTempPath(), "obvato-srv-" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// The firm's server folder, set on the context as the program's settings file gives it.
        /// </summary>
        public ReportExport(Context context)
        {
            context.Configuration = new ApplicationConfig { FileName = Path.Combine(m_Server, "Conf", "obvato.config") };
            Directory.CreateDirectory(Path.Combine(m_Server, JCPathHelper.c_ReportModele));
        }

        public string Pdf(BaseReport report)
        {
            string name = report.DataName;
            File.WriteAllText(Path.Combine(m_Server, JCPathHelper.c_ReportModele, name + ".mrt"),
                "<StiSerializer><ReportName>" + name + "</ReportName><Pages><Page1><Name>Page1</Name></Page1></Pages></StiSerializer>");
            report.TemplateRef = new ReportTemplate(report.Context) { SystemId = report.GetReportSystemId(), Filename = name + ".mrt" };
            string pdf = Path.Combine(m_Server, name + ".pdf");
            new ReportingFacade().ExportPDFDocument(report.Context, (IReportBuilder)report, pdf);
            return string.Join("|", PdfPages.Texts(pdf, out _));
        }

        public void Dispose()
        {
            Directory.Delete(m_Server, true);
        }
    }
}
