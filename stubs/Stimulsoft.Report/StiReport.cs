// Stand-in for Stimulsoft.Report.StiReport (Stimulsoft reporting, not served). It reads a template's name, pages
// and referenced assemblies, keeps the registered data and the variables, "compiles" a template into a small
// assembly that carries it (so a compiled report can be loaded again from its file), renders by walking the
// data of the enabled pages, and exports what it rendered (title, variables, one table per data source) to
// PDF, XLSX or DOCX. The page layout of the template (bands, text boxes, charts) is not rebuilt.
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml.Linq;
using Microsoft.CSharp;
using Newtonsoft.Json.Linq;
using Stimulsoft.Report.Components;
using Stimulsoft.Report.Dictionary;
using Stimulsoft.Report.Export;

namespace Stimulsoft.Report
{
    public class StiReport : IDisposable
    {
        private const string c_TemplateResource = "StiTemplate.mrt";

        private readonly StiDictionary m_Dictionary = new StiDictionary();
        private readonly StiPagesCollection m_Pages = new StiPagesCollection();
        private byte[] m_Template;
        private string m_Language;
        private List<DataTable> m_Rendered;
        private string m_TemplateText;

        public StiReport()
        {
            ReferencedAssemblies = StiOptions.Engine.ReferencedAssemblies.ToArray();
            m_Pages.Add(new StiPage("Page1"));
        }

        /// <summary>Used by compiled reports: loads the template they carry and applies their language.</summary>
        protected StiReport(Stream template, string language) : this()
        {
            Load(template);
            if (!string.IsNullOrEmpty(language))
                LocalizeReport(language);
        }

        #region Template
        public string ReportName { get; set; }

        public string[] ReferencedAssemblies { get; set; }

        /// <summary>Name of a culture used to format values; empty or null uses the current culture.</summary>
        public string Culture { get; set; }

        public StiPagesCollection Pages
        {
            get { return m_Pages; }
        }

        public void Load(string path)
        {
            ReportName = Path.GetFileNameWithoutExtension(path);
            ReadTemplate(File.ReadAllBytes(path));
        }

        public void Load(Stream stream)
        {
            using (var memory = new MemoryStream())
            {
                stream.CopyTo(memory);
                ReadTemplate(memory.ToArray());
            }
        }

        /// <summary>Keeps the language the report is shown in; a compiled report carries it.</summary>
        public void LocalizeReport(string languageCode)
        {
            m_Language = languageCode;
        }

        private void ReadTemplate(byte[] template)
        {
            m_Template = template;
            m_Pages.Clear();
            string text = Encoding.UTF8.GetString(template).TrimStart('\uFEFF', ' ', '\t', '\r', '\n');
            m_TemplateText = text;
            if (text.StartsWith("<"))
                ReadTemplate(XDocument.Parse(text));
            else if (text.StartsWith("{"))
                ReadTemplate(JObject.Parse(text));
            if (m_Pages.Count == 0)
                m_Pages.Add(new StiPage("Page1"));
        }

        /// <summary>The template as JSON: a JSON template as it was loaded, an XML one converted element by element.</summary>
        public string SaveToJsonString()
        {
            if (string.IsNullOrEmpty(m_TemplateText))
                return "{}";
            if (m_TemplateText.StartsWith("<"))
                return Newtonsoft.Json.JsonConvert.SerializeXNode(XDocument.Parse(m_TemplateText));
            return m_TemplateText;
        }

        private void ReadTemplate(XDocument template)
        {
            var name = template.Descendants("ReportName").FirstOrDefault();
            if (name != null && !string.IsNullOrEmpty(name.Value))
                ReportName = name.Value;
            var assemblies = template.Descendants("ReferencedAssemblies").FirstOrDefault();
            if (assemblies != null)
                ReferencedAssemblies = assemblies.Elements().Select(x => x.Value).ToArray();
            var pages = template.Descendants("Pages").FirstOrDefault();
            if (pages != null)
            {
                foreach (var page in pages.Elements())
                    m_Pages.Add(new StiPage(page.Element("Name")?.Value ?? page.Name.LocalName));
            }
        }

        private void ReadTemplate(JObject template)
        {
            if (template["ReportName"] != null)
                ReportName = (string)template["ReportName"];
            if (template["ReferencedAssemblies"] is JContainer assemblies)
                ReferencedAssemblies = assemblies.Values<JToken>().Select(x => x is JProperty p ? (string)p.Value : (string)x).ToArray();
            if (template["Pages"] is JContainer pages)
            {
                foreach (var page in pages.Children())
                {
                    var value = page is JProperty property ? property.Value : page;
                    m_Pages.Add(new StiPage((string)value["Name"] ?? "Page" + (m_Pages.Count + 1)));
                }
            }
        }
        #endregion

        #region Compiled reports
        /// <summary>
        /// Builds an assembly at the given path holding a report class that carries this template and its
        /// language, so that GetReportFromAssembly can load the report again without its template file.
        /// </summary>
        public void Compile(string path)
        {
            string resourceDir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(resourceDir);
            try
            {
                string resource = Path.Combine(resourceDir, c_TemplateResource);
                File.WriteAllBytes(resource, m_Template ?? new byte[0]);
                using (var provider = new CSharpCodeProvider())
                {
                    var parameters = new CompilerParameters { OutputAssembly = Path.GetFullPath(path), GenerateInMemory = false };
                    parameters.ReferencedAssemblies.Add("System.dll");
                    parameters.ReferencedAssemblies.Add(typeof(StiReport).Assembly.Location);
                    parameters.EmbeddedResources.Add(resource);
                    string language = (m_Language ?? string.Empty).Replace("\\", "\\\\").Replace("\"", "\\\"");
                    string code = "public class CompiledReport : Stimulsoft.Report.StiReport { public CompiledReport() : base("
                        + "typeof(CompiledReport).Assembly.GetManifestResourceStream(\"" + c_TemplateResource + "\"), \"" + language + "\") { ReportName = \""
                        + (ReportName ?? string.Empty).Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"; } }";
                    CompilerResults results = provider.CompileAssemblyFromSource(parameters, code);
                    if (results.Errors.HasErrors)
                        throw new InvalidOperationException("The report could not be compiled: " + results.Errors[0].ErrorText);
                }
            }
            finally
            {
                Directory.Delete(resourceDir, true);
            }
        }

        /// <summary>The report loaded from the assembly that the last Compile() built in memory.</summary>
        public StiReport CompiledReport { get; private set; }

        /// <summary>Builds the report's assembly in the temporary folder and loads the compiled report from it.</summary>
        public void Compile()
        {
            string path = Path.Combine(Path.GetTempPath(), "StiReport_" + Guid.NewGuid().ToString("N") + ".dll");
            Compile(path);
            CompiledReport = GetReportFromAssembly(path);
        }

        public static StiReport GetReportFromAssembly(string path)
        {
            return GetReportFromAssembly(Assembly.LoadFrom(path));
        }

        public static StiReport GetReportFromAssembly(Assembly assembly)
        {
            Type type = assembly.GetTypes().FirstOrDefault(x => typeof(StiReport).IsAssignableFrom(x) && !x.IsAbstract && x != typeof(StiReport));
            if (type == null)
                throw new ArgumentException("The assembly holds no compiled report: " + assembly.FullName);
            return (StiReport)Activator.CreateInstance(type);
        }
        #endregion

        #region Data
        public StiDictionary Dictionary
        {
            get { return m_Dictionary; }
        }

        public StiDataSourcesCollection DataSources
        {
            get { return m_Dictionary.DataSources; }
        }

        public void RegData(DataSet data)
        {
            m_Dictionary.RegData(data);
            m_Rendered = null;
        }

        /// <summary>Report variables, by name.</summary>
        public object this[string name]
        {
            get { return m_Dictionary.Variables.TryGetValue(name, out object value) ? value : null; }
            set { m_Dictionary.Variables[name] = value; }
        }
        #endregion

        #region Rendering
        /// <summary>Raised while rendering, after each data source and every hundred rows.</summary>
        public event EventHandler Rendering;

        /// <summary>Rendering progress from 0 to 100.</summary>
        public int ProgressOfRendering { get; private set; }

        public string StatusString { get; private set; }

        /// <summary>Set while rendering to stop it; what was rendered so far is kept.</summary>
        public bool IsStopped { get; set; }

        public bool IsRendered
        {
            get { return m_Rendered != null; }
        }

        /// <summary>The viewer that shows this report, if any.</summary>
        public object ViewerControl { get; set; }

        public void Render(bool showProgress = true)
        {
            IsStopped = false;
            ProgressOfRendering = 0;
            var rendered = new List<DataTable>();
            if (DataSources.Count == 0)
                m_Dictionary.Synchronize();
            // With every page disabled nothing of the data is rendered.
            var sources = m_Pages.Any(x => x.Enabled) ? DataSources.ToList() : new List<StiDataSource>();
            int total = Math.Max(1, sources.Sum(x => x.Table.Rows.Count));
            int done = 0;
            foreach (var source in sources)
            {
                var table = new DataTable(source.Name);
                foreach (var column in source.Columns)
                    table.Columns.Add(column.Name, typeof(object));
                rendered.Add(table);
                StatusString = source.Name;
                foreach (DataRow row in source.Table.Rows)
                {
                    if (IsStopped)
                        break;
                    table.Rows.Add(source.Columns.Select(x => source.Table.Columns.Contains(x.Name) ? row[x.Name] : DBNull.Value).ToArray());
                    done++;
                    if (done % 100 == 0)
                        OnRendering(done * 100 / total);
                }
                OnRendering(done * 100 / total);
                if (IsStopped)
                    break;
            }
            m_Rendered = rendered;
        }

        /// <summary>Raised when a component of the shown report is clicked; the sender is the component.</summary>
        public event EventHandler Click;

        public void InvokeClick(object sender, EventArgs e)
        {
            Click?.Invoke(sender, e);
        }

        /// <summary>
        /// Prints through the system: the report is exported to a PDF file in the temporary folder, which the
        /// program registered for PDF prints.
        /// </summary>
        public void Print(bool showPrintDialog)
        {
            string path = Path.Combine(Path.GetTempPath(), (ReportName ?? "Report") + "_" + Guid.NewGuid().ToString("N") + ".pdf");
            ExportDocument(StiExportFormat.Pdf, path);
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(path) { Verb = showPrintDialog ? "open" : "print", UseShellExecute = true });
        }

        private void OnRendering(int progress)
        {
            ProgressOfRendering = progress;
            Rendering?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>The tables rendered by the last Render call.</summary>
        public IList<DataTable> RenderedTables
        {
            get
            {
                if (m_Rendered == null)
                    Render(false);
                return m_Rendered;
            }
        }
        #endregion

        #region Export
        public void ExportDocument(StiExportFormat format, string fileName)
        {
            ExportDocument(format, fileName, null);
        }

        public void ExportDocument(StiExportFormat format, string fileName, StiExportSettings settings)
        {
            using (var stream = new FileStream(fileName, FileMode.Create, FileAccess.ReadWrite))
            {
                ExportDocument(format, stream, settings);
            }
        }

        public void ExportDocument(StiExportFormat format, Stream stream)
        {
            ExportDocument(format, stream, null);
        }

        public void ExportDocument(StiExportFormat format, Stream stream, StiExportSettings settings)
        {
            var document = new StiExportDocument(this);
            switch (format)
            {
                case StiExportFormat.Pdf:
                    document.WritePdf(stream);
                    break;
                case StiExportFormat.Excel2007:
                    document.WriteXlsx(stream, settings as StiExcel2007ExportSettings ?? new StiExcel2007ExportSettings());
                    break;
                case StiExportFormat.Word2007:
                    document.WriteDocx(stream, settings as StiWord2007ExportSettings ?? new StiWord2007ExportSettings());
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(format));
            }
        }
        #endregion

        public void Dispose()
        {
            m_Dictionary.Clear();
            m_Rendered = null;
        }
    }
}
