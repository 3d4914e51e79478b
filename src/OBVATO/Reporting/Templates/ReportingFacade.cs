using OBVATO.Business.Model;
using OBVATO.Core;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DataObjects.MesuroMaitre;
using OBVATO.Core.DocGenerator.DataObjects;
using OBVATO.Core.KeysInPreferences;
using OBVATO.Core.Pdf;
using OBVATO.Core.Preferences;
using OBVATO.Core.Types;
using OBVATO.Core.Utils;
using OBVATO.Reporting.BusinessTools;
using OBVATO.Reporting.Builder;
using ActivityReport = OBVATO.Reporting.Builder.ActivityReport;
using OBVATO.Reporting.Resources;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Helpers;
using Newtonsoft.Json;
using Stimulsoft.Report;
using Stimulsoft.Report.Components;
using Stimulsoft.Report.Export;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;

namespace OBVATO.Reporting.Templates
{
    /// <summary>
    /// Entry point for turning templates into JSON for the in-browser viewer and for rendering
    /// reports to PDF, Excel or Word. When useNewThread is true, each export runs on a separate
    /// thread while the caller blocks until it finishes.
    /// </summary>
    public class ReportingFacade
    {
        bool m_UseNewThread = false;

        static ReportingFacade()
        {
        }

        public ReportingFacade(bool useNewThread = false)
        {
            m_UseNewThread = useNewThread;
        }

        #region Report Template export as JSON
        /// <summary>
        /// Serialize report template for requested template name to JSON format, to be used by the wasm stimulsoft render
        /// </summary>
        /// <param name="templateName"></param>
        /// <param name="context"></param>
        /// <param name="variantName"></param>
        /// <param name="subTitle"></param>
        /// <param name="language"></param>
        /// <returns></returns>
        [Obsolete]
        public object TemplateAsJson(string templateName, Context context, string variantName = null, string subTitle = null, string language = null)
        {
            // Throws ArgumentException when templateName is not one of the names listed in
            // CreateEmptyReport.
            var builder = CreateEmptyReport(templateName, context);
            using (var report = new StiReport())
            {
                //retrieve matching template in base default directory
                var templateFile = builder.GetTemplateFile(variantName);

                //force subtitle of the template has to reflect the requested one
                //But check that subtitle is not set to empty for selecting a specific template without subtitle
                //For example select the template for a specific variant
                if (!string.IsNullOrEmpty(subTitle) && !subTitle.Equals("NO SUBTITLE", StringComparison.OrdinalIgnoreCase))
                    builder.SubTitle = subTitle;

                //the template file is not defined : use the unavailable template
                if (string.IsNullOrEmpty(templateFile) || !File.Exists(templateFile))
                {
                    // When no template is resolved or the file is missing, the builder's fallback
                    // template is loaded, so the viewer still receives a template.
                    templateFile = builder.UnavailableFileName;
                }

                //load the requested template
                report.Load(templateFile);

                //align template margins on user profile margin
                builder.SetMargins(report);

                //Override the language defined in the template by the one requested by the user
                if (!string.IsNullOrEmpty(language))
                    builder.LanguageCode = language;

                //override report language using the declared language
                report.LocalizeReport(builder.LanguageCode);

                //Create report variables and returns report datas for the wasm render along report variables
                return new
                    {
                        //name, value pair for report variables. Stimulsoft wasm render need it to handle variable texts
                        Variables = builder.CreateReportVariables(),

                        //Name of the datas we push to the client
                        DataName = builder.DataName,

                        //The report template as a json string
                        Template = report.SaveToJsonString(),

                        //Stimulsoft 2.0 doesn't provide the ability to send the full available template list with paths
                        //We do our own templates selection with "?template=" in the rest query
                        Templates = builder.AvailableTemplates.Select(x => new AlternateTemplateViewModel(x))
                    };
            }
        }
        #endregion

        #region new report template as json
        /// <summary>
        /// Throws when the builder created for reportSystemId is not a BaseReport.
        /// </summary>
        public object TemplateAsJson(int reportSystemId, Context context, string variantName = null, string subTitle = null, string language = null, string title = null)
        {
            var builder = BTBuilder.NewInstance(reportSystemId, context) as BaseReport;
            if (builder == null)
            {
                throw new Exception("Le modèle choisit ne possède pas de document à générer");
            }
            return DoReportTemplateAsJson(builder, context, variantName, subTitle, language, title);
        }
        /// <summary>
        /// Serialize report template to JSON format, to be used by the wasm stimulsoft render
        /// </summary>
        /// <param name="report"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        public object TemplateAsJson(ReportTemplate report, Context context, string variantName = null, string subTitle = null, string language = null, string title = null)
        {
            // The template must be one of the builder's available templates, matched by Id.
            // Otherwise the call throws before anything is serialized.
            var builder = BTBuilder.NewInstance(report.SystemId, context) as BaseReport;
            if (builder == null)
            {
                throw new Exception("Le modèle choisit ne possède pas de document à générer");
            }
            var reportTemplate = builder.AvailableTemplates.FirstOrDefault(x => x.Id == report.Id);
            if (reportTemplate == null)
            {
                throw new Exception("Le modèle choisit ne possède pas de document à générer");

            }
            //Store the template form instance
            builder.TemplateRef = reportTemplate;

            //serialize tempalte content to json object along all necessary variables
            return DoReportTemplateAsJson(builder, context, variantName, subTitle, language, title);
        }
        /// <summary>
        /// Serialize report template to JSON format, to be used by the wasm stimulsoft render
        /// </summary>
        /// <param name="report"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        public object TemplateAsJson(BaseReport builder, Context context, string variantName, string subTitle, string language, string title)
        {
            //serialize tempalte content to json object along all necessary variables
            return DoReportTemplateAsJson(builder, context, variantName, subTitle, language, title);
        }

        /// <summary>
        /// Convert the report to graphic data
        /// </summary>
        /// <returns></returns>
        public HighGraphicData GenerateGraphicReport(BaseReport report, Context context)
        {
            // The context argument is not used here. Conversion is left entirely to the report.
            return report.ConvertToGraphic();
        }
        #endregion

        #region Print Document Methods
        /// <summary>
        /// Export is synchronous from the caller's view in both modes. With a new thread,
        /// exceptions are rethrown here wrapped in a new Exception.
        /// </summary>
        public void ExportExcelDocument(Context context, IReportBuilder builder, string fileName, IJCProgress progress = null, CancellationToken? cancellationToken = null)
        {
            if (!m_UseNewThread)
            {
                RunExportExcelDocument(context, builder, fileName, progress, cancellationToken);
            }
            else
            {
                RunInNewThread(() => RunExportExcelDocument(context, builder, fileName, progress, cancellationToken));
            }
        }

        /// <summary>
        /// Same threading behaviour as ExportExcelDocument.
        /// </summary>
        public void ExportWordDocument(Context context, IReportBuilder builder, string fileName, IJCProgress progress = null, CancellationToken? cancellationToken = null)
        {
            if (!m_UseNewThread)
            {
                RunExportWordDocument(context, builder, fileName, progress, cancellationToken);
            }
            else
            {
                RunInNewThread(() => RunExportWordDocument(context, builder, fileName, progress, cancellationToken));
            }
        }

        /// <summary>
        /// Returns without writing anything to the stream when no core module is found for the
        /// context.
        /// </summary>
        public void ExportPDFDocument(Context context, IReportBuilder builder, Stream stream, IJCProgress progress = null, CancellationToken? cancellationToken = null)
        {
            var coreModule = OBVATO.Core.CoreModule.GetCoreModule(context);
            if (coreModule == null) return;
            var renderMethod = coreModule.GetStimulsoftRenderMethod();

            //Direct render is forced over wasm in running environment
            //Problem in stimulsoft wpf render
            //- cannot customize MVC implementation with error on image that doesn't exist, always JCLib stamp
            if (renderMethod == StimulsoftRenderMethod.Wpf)
            {
                // WPF rendering runs on a dedicated STA thread, and the caller blocks until it
                // finishes.
                RunInNewThread(() => RunExportPDFDocument(context, builder, stream, renderMethod, progress, cancellationToken), ApartmentState.STA);
            }
            else
            {
                // Non-WPF rendering goes through DoExportPDFDocument, which honours the
                // m_UseNewThread setting.
                DoExportPDFDocument(context, builder, stream, renderMethod, progress, cancellationToken);
            }
        }

        public void DoExportPDFDocument(Context context, IReportBuilder builder, Stream stream, StimulsoftRenderMethod renderMethod, IJCProgress progress = null, CancellationToken? cancellationToken = null)
        {
            if (!m_UseNewThread)
            {
                RunExportPDFDocument(context, builder, stream, renderMethod, progress, cancellationToken);
            }
            else
            {
                RunInNewThread(() => RunExportPDFDocument(context, builder, stream, renderMethod, progress, cancellationToken));
            }
        }

        /// <summary>
        /// File variant of the stream overload above, with the same render-method dispatch.
        /// </summary>
        public void ExportPDFDocument(Context context, IReportBuilder builder, string fileName, IJCProgress progress = null, CancellationToken? cancellationToken = null)
        {
            var coreModule = OBVATO.Core.CoreModule.GetCoreModule(context);
            if (coreModule == null) return;
            var renderMethod = coreModule.GetStimulsoftRenderMethod();

            //Direct render is forced over wasm in running environment
            //Problem in stimulsoft wpf render
            //- cannot customize MVC implementation with error on image that doesn't exist, always JCLib stamp
            if (renderMethod == StimulsoftRenderMethod.Wpf)
            {
                RunInNewThread(() => RunExportPDFDocument(context, builder, fileName, renderMethod, progress, cancellationToken), ApartmentState.STA);
            }
            else
            {
                DoExportPDFDocument(context, builder, fileName, renderMethod, progress, cancellationToken);
            }
        }

        /// <summary>
        /// File variant of the stream DoExportPDFDocument.
        /// </summary>
        public void DoExportPDFDocument(Context context, IReportBuilder builder, string fileName, StimulsoftRenderMethod renderMethod, IJCProgress progress = null, CancellationToken? cancellationToken = null)
        {
            if (!m_UseNewThread)
            {
                RunExportPDFDocument(context, builder, fileName, renderMethod, progress, cancellationToken);
            }
            else
            {
                RunInNewThread(() => RunExportPDFDocument(context, builder, fileName, renderMethod, progress, cancellationToken));
            }
        }

        /// <summary>
        /// Render the report and export it to an Excel file
        /// </summary>
        /// <param name="builder"></param>
        /// <param name="fileName"></param>
        public void RunExportExcelDocument(Context context, IReportBuilder builder, string fileName, IJCProgress progress = null, CancellationToken? cancellationToken = null)
        {
            // An empty template name falls back to the builder's fallback template.
            var templateFile = builder.TemplateFileName;
            if (string.IsNullOrEmpty(templateFile))
            {
                templateFile = builder.UnavailableFileName;
            }
            // A null compiled report ends the export silently, and no file is written.
            using (var report = BTStiReport.GetCompiledReport(templateFile, builder.LanguageCode))
            {
                if (report == null)
                {
                    return;
                }

                //override current thread culture with the preference defined in the user preferences.
                //This will impact the language for all the OBVATO libs
                using (var oc = new OverrideCurrentUICulture(ContextCultureInfoHelper.CreateCulture(context, builder.LanguageCode)))
                {
                    //break reference to conflict fields : assign data first, required by the table of content : crash if we define the table of content from the template
                    builder.AssignReportData(report, progress, cancellationToken, false);

                    //Cancel the operation
                    if (cancellationToken != null && cancellationToken.Value.IsCancellationRequested)
                    {
                        return;
                    }

                    //fix the mscore issue with stimulsoft (version 23.x and above) requiring OBVATO.Reporting.dll instead of OBVATO.Report without modifying the templates.
                    //The referencedassemblies set in the vb context is not set anymore by StiBaseHandler.GetCompiledMethod so we have to do it here
                    CheckReferencedAssemblies(report);

                    //initialize base settings of the report
                    builder.InitCompiledReport(report);

                    // Progress is reset to a 0–100 scale before rendering, because the rendering
                    // callback reports ProgressOfRendering on that scale.
                    if (progress != null)
                    {
                        progress.Value = 0;
                        progress.Maximum = 100;
                        progress.Description = JCReportingStrings.RenderExcel;
                        progress.Details = "";
                    }
                    //Only if progress is enabled
                    if (progress != null || cancellationToken != null)
                    {
                        //listen to the rendering (not prepaing data event) in order to refresh the progress bar
                        report.Rendering += new System.EventHandler(delegate (object sender, System.EventArgs e)
                        {
                            if (progress != null)
                            {
                                progress.Value = report.ProgressOfRendering;
                                progress.Details = report.StatusString;
                            }
                            if (cancellationToken != null && cancellationToken.Value.IsCancellationRequested)
                            {
                                report.IsStopped = true;
                            }
                        });
                    }

                    // Retrieve the Excel page to define in he stimulsoft designer
                    StiPage excelPage = null;
                    // Only the last page named "Excel" (case-insensitive) is kept. When no such
                    // page exists, every page stays enabled.
                    foreach (StiPage page in report.Pages)
                    {
                        if (page.Name.Equals("Excel", StringComparison.OrdinalIgnoreCase))
                        {
                            excelPage = page;
                        }
                    }

                    //Disabled all pages except the excel page
                    if (excelPage != null)
                    {
                        foreach (StiPage page in report.Pages)
                        {
                            page.Enabled = page == excelPage;
                        }
                    }

                    //rendere le rapport
                    report.Render(false);

                    // DataAndHeadersFooters together with the disabled formatting and page breaks
                    // makes the output a data-style sheet rather than a page layout.
                    var oRep = new StiExcel2007ExportSettings();
                    //Need to be set to secondbase for excel file to me created correctly
                    oRep.DataExportMode = Stimulsoft.Report.Export.StiDataExportMode.DataAndHeadersFooters;
                    oRep.ExportObjectFormatting = false;
                    oRep.ExportPageBreaks = false;

                    //export a stream
                    report.ExportDocument(StiExportFormat.Excel2007, fileName, oRep);
                }
            }
        }

        /// <summary>
        /// Mirrors RunExportExcelDocument but targets a page named "Word". The progress description
        /// it sets still uses the Excel text.
        /// </summary>
        private void RunExportWordDocument(Context context, IReportBuilder builder, string fileName, IJCProgress progress = null, CancellationToken? cancellationToken = null)
        {
            var templateFile = builder.TemplateFileName;
            if (string.IsNullOrEmpty(templateFile))
            {
                templateFile = builder.UnavailableFileName;
            }
            using (var report = BTStiReport.GetCompiledReport(templateFile, builder.LanguageCode))
            {
                if (report == null)
                {
                    return;
                }

                //override current thread culture with the preference defined in the user preferences.
                //This will impact the language for all the OBVATO libs
                using (var oc = new OverrideCurrentUICulture(ContextCultureInfoHelper.CreateCulture(context, builder.LanguageCode)))
                {

                    //break reference to conflict fields : assign data first, required by the table of content : crash if we define the table of content from the template
                    builder.AssignReportData(report, progress, cancellationToken, false);

                    //Cancel the operation
                    if (cancellationToken != null && cancellationToken.Value.IsCancellationRequested)
                    {
                        return;
                    }

                    //fix the mscore issue with stimulsoft (version 23.x and above) requiring OBVATO.Reporting.dll instead of OBVATO.Report without modifying the templates.
                    //The referencedassemblies set in the vb context is not set anymore by StiBaseHandler.GetCompiledMethod so we have to do it here
                    CheckReferencedAssemblies(report);

                    
                    //initialize base settings of the report
                    builder.InitCompiledReport(report);

                    if (progress != null)
                    {
                        progress.Value = 0;
                        progress.Maximum = 100;
                        progress.Description = JCReportingStrings.RenderExcel;
                        progress.Details = "";
                    }
                    //Only if progress is enabled
                    if (progress != null || cancellationToken != null)
                    {
                        //listen to the rendering (not prepaing data event) in order to refresh the progress bar
                        report.Rendering += new System.EventHandler(delegate (object sender, System.EventArgs e)
                        {
                            if (progress != null)
                            {
                                progress.Value = report.ProgressOfRendering;
                                progress.Details = report.StatusString;
                            }
                            if (cancellationToken != null && cancellationToken.Value.IsCancellationRequested)
                            {
                                report.IsStopped = true;
                            }
                        });
                    }

                    // Retrieve the Word page to define in he stimulsoft designer
                    StiPage wordPage = null;
                    // Only the last page named "Word" is kept. When there is none, every page is
                    // exported.
                    foreach (StiPage page in report.Pages)
                    {
                        if (page.Name.Equals("Word", StringComparison.OrdinalIgnoreCase))
                        {
                            wordPage = page;
                        }
                    }

                    //Disabled all pages except the word page
                    if (wordPage != null)
                    {
                        foreach (StiPage page in report.Pages)
                        {
                            page.Enabled = page == wordPage;
                        }
                    }

                    //rendere le rapport
                    report.Render(false);

                    // Page headers and footers are exported as Word headers and footers.
                    var oRep = new Stimulsoft.Report.Export.StiWord2007ExportSettings();
                    oRep.UsePageHeadersAndFooters = true;

                    //export a stream
                    report.ExportDocument(StiExportFormat.Word2007, fileName, oRep);
                }
            }
        }

        /// <summary>
        /// Render the report and export it as PDF to the stream
        /// </summary>
        /// <param name="builder"></param>
        /// <param name="stream"></param>
        private void RunExportPDFDocument(Context context, IReportBuilder builder, Stream stream, StimulsoftRenderMethod renderMethod, IJCProgress progress = null, CancellationToken? cancellationToken = null)
        {
            // Unlike the file overload, there is no fallback when TemplateFileName is empty.
            using (var report = BTStiReport.GetCompiledReport(builder.TemplateFileName, builder.LanguageCode))
            {
                if (report == null)
                {
                    return;
                }

                //vb.net compilation in memory force the culture to invariant culture.
                //Crashes the export like by example hchar((number)) because it crash during compilation
                //only when culture is not set to nothing
                //V2023.4 : DÉSACTIVER > Returns exception VB code generation failed: CultureInfo.Culture property must be set
                report.Culture = null;

                // The culture is built only after report.Culture is cleared, and is then applied
                // to the thread for the data and render steps.
                var targetCultureInfo = ContextCultureInfoHelper.CreateCulture(context, builder.LanguageCode);

                //override current thread culture with the preference defined in the user preferences.
                //This will impact the language for all the OBVATO libs
                using (var oc = new OverrideCurrentUICulture(targetCultureInfo))
                {
                    //break reference to conflict fields : assign data first, required by the table of content : crash if we define the table of content from the template
                    builder.AssignReportData(report, progress, cancellationToken, false);

                    //Cancel the operation
                    if (cancellationToken != null && cancellationToken.Value.IsCancellationRequested)
                    {
                        return;
                    }

                    //fix the mscore issue with stimulsoft (version 23.x and above) requiring OBVATO.Reporting.dll instead of OBVATO.Report without modifying the templates.
                    //The referencedassemblies set in the vb context is not set anymore by StiBaseHandler.GetCompiledMethod so we have to do it here
                    CheckReferencedAssemblies(report);

                    //initialize base settings of the report
                    builder.InitCompiledReport(report);

                    if (progress != null)
                    {
                        progress.Value = 0;
                        progress.Maximum = 100;
                        progress.Description = JCReportingStrings.RenderPdf;
                        progress.Details = "";
                    }

                    //Only if progress is enabled
                    if (progress != null || cancellationToken != null)
                    {
                        //listen to the rendering (not prepaing data event) in order to refresh the progress bar
                        report.Rendering += new System.EventHandler(delegate (object sender, System.EventArgs e)
                        {
                            if (progress != null)
                            {
                                progress.Value = report.ProgressOfRendering;
                                progress.Details = report.StatusString;
                            }
                            if (cancellationToken != null && cancellationToken.Value.IsCancellationRequested)
                            {
                                report.IsStopped = true;
                            }
                        });
                    }

                    //rendere le rapport
                    if (renderMethod == StimulsoftRenderMethod.Wpf)
                    {
                        //specifyng this class will display texts properly
                        //without this object, range in table wont display because stimulsoft wpf render mode has a bug.
                        var wpfRenderOption = new Stimulsoft.Report.Wpf.StiTextInfo();

                        report.RenderWithWpf(false);
                    }
                    else
                    {
                        report.Render(false);
                    }

                    var pdfparams = new Stimulsoft.Report.Export.StiPdfExportSettings();
                    // Full image quality at 300 dpi, with NoMoreThan capping the resolution rather
                    // than forcing it.
                    pdfparams.ImageQuality = 1.0F;
                    pdfparams.ImageResolution = 300.0F;

                    //Reg : need by example when there is enough space in a box to display the content but the content doesnt fit because the image resolution is too low
                    pdfparams.ImageResolutionMode = Stimulsoft.Report.Export.StiImageResolutionMode.NoMoreThan;

                    //export a stream
                    report.ExportDocument(StiExportFormat.Pdf, stream, pdfparams);
                }
            }
        }

        /// <summary>
        /// Render the report and export it to a PDF file
        /// </summary>
        /// <param name="builder"></param>
        /// <param name="fileName"></param>
        private void RunExportPDFDocument(Context context, IReportBuilder builder, string fileName, StimulsoftRenderMethod renderMethod, IJCProgress progress = null, CancellationToken? cancellationToken = null)
        {
            // An empty template name falls back to the builder's fallback template, as in the
            // Excel export.
            var templateFile = builder.TemplateFileName;
            if (string.IsNullOrEmpty(templateFile))
            {
                templateFile = builder.UnavailableFileName;
            }
            using (var report = BTStiReport.GetCompiledReport(templateFile, builder.LanguageCode))
            {
                if (report == null)
                {
                    return;
                }

                //vb.net compilation in memory force the culture to invariant culture.
                //Crashes the export like by example hchar((number)) because it crash during compilation
                //only when culture is not set to nothing
                //V2023.4 : DÉSACTIVER > Returns exception VB code generation failed: CultureInfo.Culture property must be set
                report.Culture = null;

                //override current thread culture with the preference defined in the user preferences.
                //This will impact the language for all the OBVATO libs
                using (var oc = new OverrideCurrentUICulture(ContextCultureInfoHelper.CreateCulture(context, builder.LanguageCode)))
                {
                    //break reference to conflict fields : assign data first, required by the table of content : crash if we define the table of content from the template
                    builder.AssignReportData(report, progress, cancellationToken, false);

                    //Cancel the operation
                    if (cancellationToken != null && cancellationToken.Value.IsCancellationRequested)
                    {
                        return;
                    }

                    //fix the mscore issue with stimulsoft (version 23.x and above) requiring OBVATO.Reporting.dll instead of OBVATO.Report without modifying the templates.
                    //The referencedassemblies set in the vb context is not set anymore by StiBaseHandler.GetCompiledMethod so we have to do it here
                    CheckReferencedAssemblies(report);

                    //initialize base settings of the report
                    builder.InitCompiledReport(report);

                    if (progress != null)
                    {
                        progress.Value = 0;
                        progress.Maximum = 100;
                        progress.Description = JCReportingStrings.RenderPdf;
                        progress.Details = "";
                    }

                    //Only if progress is enabled
                    if (progress != null || cancellationToken != null)
                    {
                        //listen to the rendering (not prepaing data event) in order to refresh the progress bar
                        report.Rendering += new System.EventHandler(delegate (object sender, System.EventArgs e)
                        {
                            if (progress != null)
                            {
                                progress.Value = report.ProgressOfRendering;
                                progress.Details = report.StatusString;
                            }
                            if (cancellationToken != null && cancellationToken.Value.IsCancellationRequested)
                            {
                                report.IsStopped = true;
                            }
                        });
                    }

                    //rendere le rapport
                    if (renderMethod == StimulsoftRenderMethod.Wpf)
                    {
                        //specifyng this class will display texts properly
                        //without this object, range in table wont display because stimulsoft wpf render mode has a bug.
                        var wpfRenderOption = new Stimulsoft.Report.Wpf.StiTextInfo();

                        report.RenderWithWpf(false);
                    }
                    else
                    {
                        report.Render(false);
                    }
                    var pdfparams = new Stimulsoft.Report.Export.StiPdfExportSettings();
                    pdfparams.ImageQuality = 1.0F;
                    pdfparams.ImageResolution = 300.0F;

                    //Reg : need by example when there is enough space in a box to display the content but the content doesnt fit because the image resolution is too low
                    pdfparams.ImageResolutionMode = Stimulsoft.Report.Export.StiImageResolutionMode.NoMoreThan;

                    //export a stream
                    report.ExportDocument(StiExportFormat.Pdf, fileName, pdfparams);
                }
            }
        }
        #endregion

        #region Helpers
        /// <summary>
        /// Serialize report template to JSON format, to be used by the wasm stimulsoft render
        /// </summary>
        /// <param name="report"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        private object DoReportTemplateAsJson(BaseReport builder, Context context, string variantName = null, string subTitle = null, string language = null, string title = null)
        {
            // Resolution order: an explicit variant first, then the builder's default file if it
            // is listed among the available files, then the fallback template.
            string templateFile = null;

            //search first template and used it
            string templateFolder = JCPathHelper.GetJcSrvPathFromContext(context, JCPathHelper.c_ReportModele);
            // A null TemplateFileName combines to the folder path itself, which will not match an
            // available file.
            string defaultTemplateFile = Path.Combine(templateFolder, builder.TemplateFileName ?? string.Empty);

            //retrieve matching template in base default directory
            if (!string.IsNullOrEmpty(variantName))
            {
                templateFile = builder.GetTemplateFile(variantName);
            }
            else if (builder.AvailableTemplateFiles.Contains(defaultTemplateFile, StringComparer.OrdinalIgnoreCase))
            {
                // The default file is used only when it appears in AvailableTemplateFiles,
                // compared case-insensitively.
                templateFile = defaultTemplateFile;
            }

            //the template file is not defined : use the unavailable template
            if (string.IsNullOrEmpty(templateFile) || !File.Exists(templateFile))
            {
                templateFile = builder.UnavailableFileName;
            }

            using (var report = new StiReport())
            {
                //load the requested template
                report.Load(templateFile);

                //align template margins on user profile margin
                builder.SetMargins(report);

                //Override the language defined in the template by the one requested by the user
                if (!string.IsNullOrEmpty(language))
                    builder.LanguageCode = language;

                //override report language using the declared language
                report.LocalizeReport(builder.LanguageCode);

                //force title of the template to reflect the requested one
                if (!string.IsNullOrEmpty(title))
                    builder.Title = title;


                //force subtitle of the template has to reflect the requested one
                builder.SubTitle = subTitle;

                //Create report variables and returns report datas for the wasm render along report variables
                return new
                    {
                        //name, value pair for report variables. Stimulsoft wasm render need it to handle variable texts
                        Variables = builder.CreateReportVariables(),

                        //Name of the datas we push to the client
                        DataName = builder.DataName,

                        //The report template as a json string
                        Template = report.SaveToJsonString(),

                        //Stimulsoft 2.0 doesn't provide the ability to send the full available template list with paths
                        //We do our own templates selection with "?template=" in the rest query
                        Templates = builder.AvailableTemplates.Where(x => !string.IsNullOrEmpty(x.Filename)).Select(x => new AlternateTemplateViewModel(x)),

                        //export to PDF and/or excel for the current template
                        CanExportExcel = builder.TemplateRef != null ? builder.TemplateRef.ExportExcel : false,
                        CanExportWord = builder.TemplateRef != null ? builder.TemplateRef.ExportWord : false,
                    };
            }
        }

        /// <summary>
        /// Builds an empty builder for a legacy template name. Constructor arguments are empty
        /// lists, nulls or 0, so only template metadata is usable.
        /// </summary>
        private BaseReport CreateEmptyReport(string templateName, Context context)
        {
            BaseReport report = null;
            switch (templateName)
            {
                case "listactor":
                    report = new ActorListReport(context);
                    break;
                case "actorcard":
                    report = new ActorCardReport(context);
                    break;
                case "listactivities":
                    report = new ActivityReport(context, new List<int>());
                    break;
                case "mattersummary":
                    report = new CivilMatterSummaryReport(context, (MatterModel)null);
                    break;
                case "listmatters":
                    report = new MatterListReport(context, new List<int>());
                    break;
                case "clientinvoice":
                    report = new ClientInvoiceReport(context, (ClientTransaction)null, (RpInvoiceExtra)null);
                    break;
                case "accountstatement":
                    report = new AccountStatementReport(context);
                    break;
                case "paymentreceipt":
                    report = new ReceiptPaymentReport(context, 0);
                    break;
                case "refundreceipt":
                    report = new ReceiptRefundReport(context, 0);
                    break;
                case "taxreport":
                    report = new TpsTvqReport(context, new DateRange());
                    break;
                case "depositslip":
                    report = new GLDepositReport(context);
                    break;
                case "reconciliation":
                    report = new TrustConciliationReport(context);
                    break;
                case "check":
                    report = new CheckPrintReport(context);
                    break;
                case "gltransaction":
                    report = new GLTransactionListReport(context, new List<int>());
                    break;
                // "gldeposit" and "depositslip" build the same report type.
                case "gldeposit":
                    report = new GLDepositReport(context);
                    break;
                case "activitycard":
                    report = new ActivityCardReport(context);
                    break;
                default:
                    // Unknown names, including a null name, throw ArgumentException.
                    throw new ArgumentException("No template for report named " + templateName);
            }
            return report;
        }

        /// <summary>
        /// Sometimes by example in vb.net report, we override OBVATO.Report.dll as referenced library but the library is OBVATO.Report
        /// we need to aggregate our report.RererencedAssemblies array with one that is expected in the vb.net assembly. So we inject the missing OBVATO.Report.dll
        /// this usage is required for stimulsoft version 2020.3.2.08  had if we want to MSCORE issue in the stimulsoft documentation
        /// </summary>
        /// <param name="report"></param>
        private void CheckReferencedAssemblies(StiReport report)
        {
            // When a template references OBVATO.Report.dll, the reference list is replaced by
            // the engine defaults plus OBVATO.Reporting.dll. The template's other references are
            // dropped.
            if (report.ReferencedAssemblies.Any(x => x.Equals("OBVATO.Report.dll", StringComparison.OrdinalIgnoreCase)))
            {
                //We cannot find a method in stimulsoft to add 2 referenced library set
                var files = new List<string>();
                files.AddRange(StiOptions.Engine.ReferencedAssemblies);
                files.Add("OBVATO.Reporting.dll");
                report.ReferencedAssemblies = files.ToArray();
            }
        }

        /// <summary>
        /// Execute the action in a new thread and wait for the result. This way, we don't share any resource with the current thread
        /// and threads can be executing in progress without interference with our library management
        /// Also, we catch the possible error to dispatch it to the current thread.
        /// </summary>
        /// <param name="action"></param>
        /// <exception cref="Exception"></exception>
        private void RunInNewThread(Action action, ApartmentState apartmentState = ApartmentState.MTA)
        {
            // Captures the worker's exception so it can be rethrown on the calling thread after
            // Join.
            Exception exception = null;

            //create a new thread to process an export and wait until the process is finished
            var thrd = new Thread(new ThreadStart(() =>
            {
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    exception = ex;
                }
            }));
            // The worker is an MTA thread unless STA is asked for, and the caller blocks until it
            // finishes.
            thrd.SetApartmentState(apartmentState);
            thrd.Start();
            thrd.Join();

            if (exception != null)
            {
                // The exception is wrapped: the message is kept and the original is available as
                // InnerException.
                throw new Exception(exception.Message, exception);
            }
        }

        #endregion
    }

    /// <summary>
    /// ViewModel provided with the Report builder data, exposing what is used in client side.
    /// </summary>
    public class AlternateTemplateViewModel
    {
        /// <summary>
        /// Captures the text between a leading run of digits and dots followed by "-" and the
        /// ".mrt" extension. For example, "1.2-Invoice.mrt" gives "Invoice".
        /// </summary>
        static readonly Regex ExtractNameFromFileRegex = new Regex("[0-9\\.]+-(.*)\\.mrt$");

        public AlternateTemplateViewModel(ReportTemplate report)
        {
            ReportId = report.Id;
            ReportName = report.Name.Value;
            ReportFileName = ExtractReportNameFromFilename(report.Filename);
            CanExportExcel = report.ExportExcel;
            CanExportWord = report.ExportWord;
        }

        public int ReportId { get; set; }

        public string ReportName { get; set; }

        public string ReportFileName { get; set; }

        public bool CanExportExcel { get; set; }

        public bool CanExportWord { get; set; }

        /// <summary>
        /// Returns an empty string when the filename does not match. The viewer's answer lists
        /// only templates with a file (a group entry has none), so the filename is not null.
        /// </summary>
        public static string ExtractReportNameFromFilename(string filename)
        {
            var m = ExtractNameFromFileRegex.Match(filename);
            return m.Groups[1].Value;
        }
    }
}
