/*
 * Hosts a Stimulsoft report produced by an IReportBuilder and exposes commands to save, print,
 * export to PDF or Excel, open the designer and refresh. Setting CurrentTemplateReportId or
 * running the refresh command goes through UpdateTemplate. UpdateTemplate recompiles the chosen
 * template, hands it to the existing WPF viewer control, assigns data and renders it again. The
 * toolbar collections are built lazily on first read, with buttons filtered by permissions and the
 * design flag. Both PDF paths export through DoExecuteSaveAsPdfCommand, which records the outcome
 * in PdfWasSaved for callers to check.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Stimulsoft.Report.Components;
using System.Windows.Input;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using OBVATO.Core.UI;
using OBVATO.Classes;
using Stimulsoft.Report;
using Stimulsoft.Report.Export;
using OBVATO.Reporting.BusinessTools;
using OBVATO.Core.BusinessTools;
using Stimulsoft.Report.Viewer;
using System.Drawing.Printing;
using OBVATO.Core.DataObjects;
using OBVATO.Reporting.Resources;
using OBVATO.Core.DocGenerator.DataObjects;
using OBVATO.Utilities;
using System.IO;
using OBVATO.Core.Types;
using OBVATO.Core.Utils;
using OBVATO.Utilities.Helpers;

namespace OBVATO.Reporting.UI
{
    public class JCReportingView : JCCoreView, IJCToolbarMenu
    {
        public JCReportingView()
            : base()
        {

        }

        /// <summary>
        /// The builder is stored both in the model and in ReportBuilder, and the report passed in
        /// becomes the one that UpdateTemplate later replaces.
        /// </summary>
        public JCReportingView(IReportBuilder builder, StiReport report)
            :
            base()
        {
            m_Model = new JCReportingModel(builder);
            Report = report;
            ReportBuilder = builder;
            // The backing field is written instead of the property, so building the view does not
            // raise a change notification or trigger the recompile and rerender in UpdateTemplate;
            // with no TemplateRef the id is 0.
            m_CurrentTemplateReportId = builder.TemplateRef == null ? 0 : builder.TemplateRef.Id;
        }

        public IReportBuilder ReportBuilder { get; set; }

        private StiReport Report { get; set; }
        
        private bool m_ForceHideSubReport;
        public bool ForceHideSubReport
        {
            get
            {
                return m_ForceHideSubReport;
            }
            set
            {
                if (m_ForceHideSubReport != value)
                {
                    m_ForceHideSubReport = value;

                    NotifyPropertyChanged();
                }
            }
        }

        /// <summary>
        /// True only when the sub-report is not force-hidden and the model lists at least two
        /// report files; for example one file gives false and two give true.
        /// </summary>
        public bool SubReportVisible
        {
            get
            {
                return !ForceHideSubReport && Model.ReportFiles != null && Model.ReportFiles.Count() > 1;
            }
        }

        private JCReportingModel m_Model;
        public JCReportingModel Model
        {
            get
            {
                return m_Model;
            }
            set
            {
                if (m_Model != value)
                {
                    m_Model = value;

                    NotifyPropertyChanged();
                }
            }
        }
        
        /// <summary>
        /// Looks up the model's report file whose ReportId equals CurrentTemplateReportId and
        /// returns an empty string when none matches.
        /// </summary>
        public string CurrentTemplateFileName
        {
            get
            {
                var t_Report = Model.ReportFiles.FirstOrDefault(x => x.ReportId == CurrentTemplateReportId);
                return t_Report == null ? string.Empty : t_Report.FileName;
            }
        }

        private int m_CurrentTemplateReportId;
        public int CurrentTemplateReportId
        {
            get
            {
                return m_CurrentTemplateReportId;
            }
            set
            {
                // Only a real change notifies and rebuilds the report, so assigning the current id
                // again does nothing.
                if (m_CurrentTemplateReportId != value)
                {
                    m_CurrentTemplateReportId = value;

                    NotifyPropertyChanged();
                    UpdateTemplate();
                }
            }
        }

        /// <summary>
        /// Does nothing until a report is attached; reload is passed as the forced flag of
        /// AssignReportData, and only the refresh command sets it.
        /// </summary>
        private void UpdateTemplate(bool reload = false)
        {
            if (Report != null)
            {
                // The file name comes from the model's list for the new id and is read before the
                // builder's template is switched.
                var t_CurrentTemplateFileName = CurrentTemplateFileName;
                // TemplateRef becomes null when no available template has this id.
                ReportBuilder.TemplateRef = ReportBuilder.AvailableTemplates.FirstOrDefault(x => x.Id == CurrentTemplateReportId);

                // Variables are recreated for the new template before the report is compiled and
                // its data assigned.
                ReportBuilder.CreateReportVariables();
                Report.Pages.Clear();
                // The viewer control is taken from the old report before it is replaced, so the
                // newly compiled report can be shown in the same control; the next two statements
                // link report and control both ways.
                var t_CurrentViewerControl = Report.ViewerControl as StiWpfViewerControl;
                Report = BTStiReport.GetCompiledReport(t_CurrentTemplateFileName, ReportBuilder.LanguageCode);
                Report.ViewerControl = t_CurrentViewerControl;
                t_CurrentViewerControl.Report = Report;
				
                // The report culture is cleared and data assignment, initialisation and rendering
                // run under a UI culture built from the current context and the builder's language
                // code, restored when the using block ends.
                Report.Culture = "";
                using (new OverrideCurrentUICulture(ContextCultureInfoHelper.CreateCulture(Singleton<Contexts>.Instance.CurrentContext, ReportBuilder.LanguageCode)))
                {
                    ReportBuilder.AssignReportData(Report, forced: reload);
                    // important: at this stage, report variables, parameters and data are assigned
                    ReportBuilder.InitCompiledReport(Report);
                    Report.RenderWithWpf();
                }

                (Report.ViewerControl as StiWpfViewerControl).ReplaceOldReport();
            }
        }

        private ObservableCollection<IJCExecutableItem> m_LeftToolbarItems;
        
        /// <summary>
        /// Built only on first read, in this order: export to PDF, print (with print permission),
        /// Excel (see below) and save as; permissions are checked only then.
        /// </summary>
        public ObservableCollection<IJCExecutableItem> LeftToolbarItems
        {
            get
            {
                if (m_LeftToolbarItems == null)
                {
                    m_LeftToolbarItems = new ObservableCollection<IJCExecutableItem>();

                    // Adding through the property is harmless here because the backing field is
                    // already set, so the getter just returns it.
                    LeftToolbarItems.Add(new JCStandardToolbarItemModel(JCCoreControl.ResourceDictionary["SaveAsPDFButton"] as Style, this.ExportToPDFCommand, UIStrings.ActionVerbSave));

                    if (Singleton<PermissionManager>.Instance.HasAccess(
                        FeatureIds.GeneralViewPrint, 
                        BTFeaturePermission.Actions.Read, 
                        Context))
                    {
                        m_LeftToolbarItems.Add(new JCStandardToolbarItemModel(JCCoreControl.ResourceDictionary["PrintButton"] as Style, this.PrintCommand, UIStrings.PrintToolTip));
                    }

                    // Report system ids in this list never get the Excel button, whatever the
                    // permission; it is also skipped when no ReportBuilder is set.
                    int[] t_Exceptions = { 240, 230, 207 };
                    if (ReportBuilder != null && !t_Exceptions.Contains(ReportBuilder.GetReportSystemId()) && Singleton<PermissionManager>.Instance.HasAccess(FeatureIds.GeneralTransfertExcel, BTFeaturePermission.Actions.Read, Context))
                    {
                        LeftToolbarItems.Add(new JCStandardToolbarItemModel(JCCoreControl.ResourceDictionary["ExportToExcelButton"] as Style, this.ExportToExcelCommand, UIStrings.TxtExportToExcelCommand));

                    }
                    m_LeftToolbarItems.Add(new JCStandardToolbarItemModel(JCCoreControl.ResourceDictionary["SaveButton"] as Style, this.SaveAsPdfCommand, UIStrings.SaveAsTooltip));
                }

                return m_LeftToolbarItems;
            }
        }

        private ObservableCollection<IJCExecutableItem> m_RightToolbarItems;

        /// <summary>
        /// Holds only the design button, and only when design is allowed at first read; otherwise
        /// it stays empty.
        /// </summary>
        public ObservableCollection<IJCExecutableItem> RightToolbarItems
        {
            get
            {
                if (m_RightToolbarItems == null)
                {
                    m_RightToolbarItems = new ObservableCollection<IJCExecutableItem>();

                    if(JCReportingHelper.AllowDesign)
                        m_RightToolbarItems.Add(new JCStandardToolbarItemModel(JCCoreControl.ResourceDictionary["SettingsButton"] as Style, this.DesignCommand, UIStrings.ToolTipEdit));
                }

                return m_RightToolbarItems;
            }
        }

        private bool m_DisableToolbar;

        public bool DisableToolbar
        {
            get
            {
                return m_DisableToolbar;
            }

            set
            {
                if (m_DisableToolbar != value)
                {
                    m_DisableToolbar = value;

                    NotifyPropertyChanged();
                }
            }
        }

        #region SaveAsPdf command

        private ICommand m_SaveAsPdfCommand;
        public ICommand SaveAsPdfCommand
        {
            get
            {
                if (m_SaveAsPdfCommand == null)
                {
                    // The wrapper discards the file name that ExecuteSaveAsPdfCommand returns.
                    m_SaveAsPdfCommand = new NamedRelayCommand("", x => ExecuteSaveAsPdfCommand(x), CanExecuteSaveAsPdfCommand, 0);
                }

                return m_SaveAsPdfCommand;
            }
        }

        /// <summary>
        /// The default name falls back in order: a string parameter, the builder's DefaultFileName,
        /// the template name without ".mrt", then the report's RAP_Title value. For example, no
        /// parameter, an empty DefaultFileName and template "Invoice.mrt" give "Invoice". Invalid
        /// file name characters become "_". The helper's chosen path is returned, and nothing is
        /// exported when it is empty.
        /// </summary>
        public string ExecuteSaveAsPdfCommand(object parameter)
        {
            string t_DefaultFileName = parameter is string ? parameter.ToString() : "";

            if (string.IsNullOrEmpty(t_DefaultFileName) && !string.IsNullOrEmpty(ReportBuilder.DefaultFileName))
                t_DefaultFileName = ReportBuilder.DefaultFileName;

            if (string.IsNullOrEmpty(t_DefaultFileName) && ReportBuilder.TemplateRef != null && !string.IsNullOrEmpty(ReportBuilder.TemplateRef.Name.ToString()))
                t_DefaultFileName = ReportBuilder.TemplateRef.Name.ToString().Replace(".mrt", "");

            if (string.IsNullOrEmpty(t_DefaultFileName))
                t_DefaultFileName = Report["RAP_Title"].ToString();

            var fileName = JCReportingHelper.SaveReportAs(ReportBuilder, ".pdf", FileHelper.ReplaceInvalidFileNameCharacters(t_DefaultFileName, "_"));
            if (!string.IsNullOrEmpty(fileName))
                DoExecuteSaveAsPdfCommand(fileName);

            return fileName;
        }

        private bool CanExecuteSaveAsPdfCommand(object parameter)
        {
            return true;
        }

        /// <summary>
        /// An empty name does nothing and leaves PdfWasSaved unchanged. An IOException, such as a
        /// file held open elsewhere, shows a specific message and any other exception a generic
        /// one; both reset PdfWasSaved.
        /// </summary>
        public void DoExecuteSaveAsPdfCommand(string fileName)
        {
            if (!string.IsNullOrEmpty(fileName))
            {
                try
                {
                    // Set before exporting, so it reads true exactly when the export returned
                    // without throwing.
                    PdfWasSaved = true;
                    Report.ExportDocument(StiExportFormat.Pdf, fileName);
                }
                catch (IOException)
                {
                    PdfWasSaved = false;

                    JCMsgBox.ShowError(JCReportingStrings.CantReplaceFileInUse);
                }
                catch (Exception)
                {
                    PdfWasSaved = false;

                    JCMsgBox.ShowError("Une erreur est survenue lors de la sauvegarde du fichier");
                }
            }
        }

        private bool m_PdfWasSaved;
        /// <summary>
        /// Keeps the result of the last attempt and is reset only when an export fails.
        /// </summary>
        public bool PdfWasSaved
        {
            get { return m_PdfWasSaved; }
            set
            {
                if (m_PdfWasSaved != value)
                {
                    m_PdfWasSaved = value;

                    NotifyPropertyChanged();
                }
            }
        }
		
		 public bool HasErrors
        {
            get { return m_HasErrors; }
            set
            {
                if (m_HasErrors != value)
                {
                    m_HasErrors = value;

                    NotifyPropertyChanged();
                }
            }
        }

        private bool m_HasErrors;
        /// <summary>
        /// Writes the displayed report to the temp folder as "report" followed by a new GUID, with
        /// no extension. The single-argument Path.Combine just returns the concatenation, which
        /// works because the temp path ends with a separator. The path is returned even if the
        /// export failed, so callers should check PdfWasSaved.
        /// </summary>
        public string SavePDFTemporary()
        {
            string docPDFPath = Path.GetTempPath();
            string fileName = "report" + Guid.NewGuid().ToString();
            var pdfFile = Path.Combine(docPDFPath + fileName);
            DoExecuteSaveAsPdfCommand(pdfFile);

            return pdfFile;
        }
        #endregion

        #region PrintCommand

        private ICommand m_PrintCommand;
        public ICommand PrintCommand
        {
            get
            {
                if (m_PrintCommand == null)
                {
                    m_PrintCommand = new NamedRelayCommand("Imprimer", x => ExecutePrintCommand(x), CanExecutePrintCommand, 0);
                }

                return m_PrintCommand;
            }
        }

        private void ExecutePrintCommand(object parameter)
        {
            // Prints the displayed report, passing true to show the print dialog first.
            Report.Print(true);
        }

        private bool CanExecutePrintCommand(object parameter)
        {
            return true;
        }

        #endregion

        #region DesignCommand

        private ICommand m_DesignCommand;
        public ICommand DesignCommand
        {
            get
            {
                if (m_DesignCommand == null)
                {
                    m_DesignCommand = new NamedRelayCommand("", x => ExecuteDesignCommand(x), CanExecuteDesignCommand, 0);
                }

                return m_DesignCommand;
            }
        }

        /// <summary>
        /// Loads the template file into a fresh report and clears its relations and data sources so
        /// the dictionary is rebuilt from the builder's data, then synchronises and compiles it.
        /// After the designer runs, UpdateTemplate re-renders the view so template changes show up.
        /// </summary>
        private void ExecuteDesignCommand(object parameter)
        {
            var t_Error = "";
            var t_Report = new StiReport();
            string t_ReportFile = ReportBuilder.TemplateFileName;
            try
            {
                t_Report.Load(t_ReportFile);
                t_Report.Dictionary.Relations.Clear();
                t_Report.Dictionary.DataSources.Clear();

                ReportBuilder.AssignReportData(t_Report);
                t_Report.Dictionary.Synchronize();
                t_Report.Compile();
            }
            catch (Exception e)
            {
                t_Report = null;
                t_Error = e.Message;
            }

            // Fallback after any failure: reload without clearing or synchronising the dictionary,
            // then report the first error. Exceptions in this retry are not caught.
            if (t_Report == null)
            {
                t_Report = new StiReport();
                t_Report.Load(t_ReportFile);
                ReportBuilder.AssignReportData(t_Report);
                t_Report.Compile();

                JCMsgBox.ShowError("Il y a des erreurs dans le rapport :" + Environment.NewLine + t_Error);
            }

            ReportBuilder.InitCompiledReport(t_Report);
            t_Report.DesignWithWpf();
            UpdateTemplate();
        }

        private bool CanExecuteDesignCommand(object parameter)
        {
            return JCReportingHelper.AllowDesign;
        }

        #endregion

        #region ExportToExcel

        private ICommand m_ExportToExcelCommand;
        public ICommand ExportToExcelCommand
        {
            get
            {
                if (m_ExportToExcelCommand == null)
                {
                    m_ExportToExcelCommand = new NamedRelayCommand(UIStrings.TxtExportToExcelCommand, x => ExecuteExportToExcelCommand(x), CanExecuteExportToExcelCommand, 0);
                }

                return m_ExportToExcelCommand;
            }
        }

        /// <summary>
        /// Uses a separately compiled report, so the displayed one is untouched. Unlike the PDF
        /// paths, the name fallback skips DefaultFileName. The file goes to the temp folder under a
        /// fixed name, so a later export with the same name overwrites it.
        /// </summary>
        private void ExecuteExportToExcelCommand(object parameter)
        {
            var t_DefaultFileName = parameter is string ? parameter.ToString() : "";
            if (string.IsNullOrEmpty(t_DefaultFileName) && ReportBuilder.TemplateRef != null && !string.IsNullOrEmpty(ReportBuilder.TemplateRef.Name.ToString()))
                t_DefaultFileName = ReportBuilder.TemplateRef.Name.ToString().Replace(".mrt", "");

            if (string.IsNullOrEmpty(t_DefaultFileName))
                t_DefaultFileName = Report["RAP_Title"].ToString();

            var fileName = Path.Combine(Path.GetTempPath(), FileHelper.ReplaceInvalidFileNameCharacters(t_DefaultFileName, "_") + ".xlsx");

            if (!string.IsNullOrEmpty(fileName))
            {
                var t_ReportBuilder = ReportBuilder;
                var t_Report = BTStiReport.GetCompiledReport(t_ReportBuilder.TemplateFileName, t_ReportBuilder.LanguageCode); ;

                t_Report.Culture = "";
                using (new OverrideCurrentUICulture(ContextCultureInfoHelper.CreateCulture(Singleton<Contexts>.Instance.CurrentContext, t_ReportBuilder.LanguageCode)))
                {
                    t_ReportBuilder.AssignReportData(t_Report);
                    JCReportingHelper.CheckReferencedAssemblies(t_Report);
                    // important: at this stage, report variables, parameters and data are assigned
                    t_ReportBuilder.InitCompiledReport(t_Report);

                    // export of Excel tab to Excel document
                    StiPage t_ExcelSoftPage = null;
                    // If several pages are named "Excel", ignoring case, the last one wins.
                    foreach (StiPage page in t_Report.Pages)
                    {
                        if (page.Name.Equals("Excel", StringComparison.OrdinalIgnoreCase))
                        {
                            t_ExcelSoftPage = page;
                        }
                    }
                    // When such a page exists, every other page is disabled so only it is rendered
                    // and exported; otherwise all pages are exported.
                    if (t_ExcelSoftPage != null)
                    {
                        foreach (StiPage page in t_Report.Pages)
                        {
                            page.Enabled = page == t_ExcelSoftPage; // unique page
                        }
                    }

                    t_Report.RenderWithWpf();
                }

                // Exports data with headers and footers, without object formatting or page breaks.
                var t_Settings = new StiExcel2007ExportSettings();
                t_Settings.DataExportMode = StiDataExportMode.DataAndHeadersFooters;
                t_Settings.ExportObjectFormatting = false;
                t_Settings.ExportPageBreaks = false;

                try
                {
                    t_Report.ExportDocument(StiExportFormat.Excel2007, fileName, t_Settings);
                }
                catch (Exception)
                {
                    JCMsgBox.ShowError(UIStrings.ErrExportToExcel);
                    return;
                }

                // Reached only when the export did not throw; the file opens with the program the
                // system associates with .xlsx.
                System.Diagnostics.Process.Start(fileName);
            }
        }

        /// <summary>
        /// Enabled only when a builder and template exist and the template allows Excel export.
        /// </summary>
        private bool CanExecuteExportToExcelCommand(object parameter)
        {
            if (ReportBuilder != null && ReportBuilder.TemplateRef != null)
            {
                return ReportBuilder.TemplateRef.ExportExcel;
            }
            else
                return false; 
        }
        #endregion

        #region ExportTo PDF & Co command

        private ICommand m_ExportToPDFCommand;
        public ICommand ExportToPDFCommand
        {
            get
            {
                if (m_ExportToPDFCommand == null)
                {
                    m_ExportToPDFCommand = new NamedRelayCommand(UIStrings.SaveToolTip, x => ExecuteExportToPDFCommand(x), CanExecuteExportToPDFCommand, 0);
                }

                return m_ExportToPDFCommand;
            }
        }

        /// <summary>
        /// Uses the same name fallback as save-as, but writes straight to the temp folder without
        /// asking for a path.
        /// </summary>
        private void ExecuteExportToPDFCommand(object parameter)
        {
            var t_DefaultFileName = parameter is string ? parameter.ToString() : "";

            if (string.IsNullOrEmpty(t_DefaultFileName) && !string.IsNullOrEmpty(ReportBuilder.DefaultFileName))
                t_DefaultFileName = ReportBuilder.DefaultFileName;

            if (string.IsNullOrEmpty(t_DefaultFileName) && ReportBuilder.TemplateRef != null && !string.IsNullOrEmpty(ReportBuilder.TemplateRef.Name.ToString()))
                t_DefaultFileName = ReportBuilder.TemplateRef.Name.ToString().Replace(".mrt", "");

            if (string.IsNullOrEmpty(t_DefaultFileName))
                t_DefaultFileName = Report["RAP_Title"].ToString();

            string filname = Path.Combine(Path.GetTempPath(), FileHelper.ReplaceInvalidFileNameCharacters(t_DefaultFileName, "_") + ".pdf");

            JCProgressModel m_Progress = new JCProgressModel(new JCProgress(), null)
            {
                ControlView = new JCSpinner(),
                Title = JCReportingStrings.TxtGeneratingReport,

            };
            m_Progress.Progress.Description = JCReportingStrings.TxtGeneratingReport;
            // The export runs on a background task, and the continuation ends the progress display
            // whatever the outcome, because DoExecuteSaveAsPdfCommand catches its own exceptions.
            m_Progress.OnStartAction = () => Task.Factory.StartNew(() => DoExecuteSaveAsPdfCommand(filname)).ContinueWith(x => m_Progress.End());
            m_Progress.Start();

            // The file is opened only if PdfWasSaved reads true when Start returns.
            if (PdfWasSaved && !string.IsNullOrEmpty(filname))
            {
                System.Diagnostics.Process.Start(filname);
            }

        }

        private bool CanExecuteExportToPDFCommand(object parameter)
        {
            return true;
        }

        #endregion

        #region RefreshCommand

        private ICommand m_RefreshCommand;
        public ICommand RefreshCommand
        {
            get
            {
                if (m_RefreshCommand == null)
                {
                    m_RefreshCommand = new NamedRelayCommand("", x => ExecuteRefreshCommand(x), CanExecuteRefreshCommand, 0);
                }

                return m_RefreshCommand;
            }
        }

        private void ExecuteRefreshCommand(object parameter)
        {
            // Rebuilds the current template with forced data assignment, without changing the
            // template id.
            UpdateTemplate(true);
        }

        private bool CanExecuteRefreshCommand(object parameter)
        {
            return true;
        }

        #endregion
    }
}
