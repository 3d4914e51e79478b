/*
 * Provides the shared base for reports built from an Excel template. It fixes the output type to
 * Excel, resolves and caches the chosen template and its file path, derives a download file name,
 * and copies the template to a temp file for filling. SaveToDatabase uses the subclass's FetchData
 * pass: while it runs, every DataSet a subclass announces through NotifySheetDataSetFilled has its
 * tables added to the report database service. The report is then completed, and the handler is
 * always detached in the finally block.
 */
using System;
using System.IO;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Types;
using OBVATO.Core.Interface;
using OBVATO.Core.DocGenerator.DataObjects;
using OBVATO.Core.DocGenerator.BusinessTools;
using System.Threading;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using OBVATO.Core.Constants;
using OBVATO.Core.Conflict;

namespace OBVATO.Reporting.Builder
{
    public abstract class BaseXltmReport : BaseReport
    {
        #region Constructor
        public BaseXltmReport(Context context) : base(context)
        {
        }
        #endregion

        #region Methods
        public override OBVATO.Core.DocGenerator.BusinessTools.ReportDataOutputType GetReportDataOutputType()
        {
            return OBVATO.Core.DocGenerator.BusinessTools.ReportDataOutputType.Excel;
        }
        public override OBVATO.Core.DocGenerator.BusinessTools.ReportBuilderParams GetAvailableParams()
        {
            return OBVATO.Core.DocGenerator.BusinessTools.ReportBuilderParams.ExcelTemplate;
        }
        #endregion

        #region Properties
        private string m_TemplateFileName;
        public override string TemplateFileName
        {
            get
            {
                // The path is resolved once and cached until ExcelTemplate reloads. Without a
                // chosen template, the report's default template is used. ExcelTemplate is read
                // first, so a changed ExcelTemplateId clears the cached path.
                var excelTemplate = this.ExcelTemplate;
                if (String.IsNullOrEmpty(m_TemplateFileName))
                {
                    m_TemplateFileName = excelTemplate != null ? BTExcelTemplate.GetExcelTemplateFullFilePath(excelTemplate) : BTExcelTemplate.GetDefaultTemplateFullFilePath(Context, GetReportSystemId());
                }
                return m_TemplateFileName;
            }
            set { }
        }
        public override String DefaultFileName
        {
            get
            {
                if (String.IsNullOrEmpty(m_DefaultFileName))
                {
                    // Only an .xlsm extension from the chosen template is kept. Any other
                    // extension, or having no template, gives .xlsx, so a template file
                    // "Sales.xltm" yields ".xlsx".
                    var extension = this.ExcelTemplate != null ? System.IO.Path.GetExtension(this.ExcelTemplate.FilePath) : "";
                    if (!".xlsm".Equals(extension, StringComparison.OrdinalIgnoreCase))
                        extension = ".xlsx";
                    // The name comes from the template name, then Title, then "empty". The
                    // extension is appended only when the name lacks it, compared
                    // case-insensitively, so "Q1.XLSX" stays as is.
                    m_DefaultFileName = this.ExcelTemplate != null ? this.ExcelTemplate.Name : !String.IsNullOrEmpty(this.Title) ? this.Title : "empty";
                    if (!m_DefaultFileName.EndsWith(extension, StringComparison.OrdinalIgnoreCase))
                        m_DefaultFileName += extension;
                }
                return m_DefaultFileName;
            }
            set
            {
                if (m_DefaultFileName != value)
                {
                    m_DefaultFileName = value;
                }
            }
        }
        private string m_DefaultFileName { get; set; }
        private ExcelTemplate m_ExcelTemplate;
        public ExcelTemplate ExcelTemplate
        {
            get
            {
                // Reloads when an id is set and nothing is cached or the cached Id differs. When
                // ExcelTemplateId is null, the previously cached template, possibly null, is
                // returned unchanged.
                if (this.ExcelTemplateId != null && (m_ExcelTemplate == null || m_ExcelTemplate.Id != this.ExcelTemplateId.GetValueOrDefault()))
                {
                    m_ExcelTemplate = Singleton<ExcelTemplateCreator>.Instance.Create(this.ExcelTemplateId.Value, this.Context);
                    m_TemplateFileName = null;
                }
                return m_ExcelTemplate;
            }
        }
        #endregion

        protected string CopyExcelTemplateFile(IJCProgress progress = null)
        {
            if (progress != null)
            {
                progress.Reset(OBVATO.Reporting.Resources.JCReportingStrings.CopyingExcelTemplateFile);
            }
            var templateFileName = this.TemplateFileName;
            // The copy gets a random name in the temp folder and always an .xlsx extension,
            // whatever the template's own extension. The caller receives the path, and this method
            // does not delete the file.
            var tempFileName = System.IO.Path.Combine(System.IO.Path.GetTempPath(), System.IO.Path.GetRandomFileName() + ".xlsx");
            // File.Copy is called without overwrite, so it throws if the target already exists or
            // the template path is missing.
            System.IO.File.Copy(templateFileName, tempFileName);
            return tempFileName;
        }

        #region Events
        protected event SheetDataSetFilledEventHandler SheetDataSetFilled;

        protected void NotifySheetDataSetFilled(System.Data.DataSet dataSet)
        {
            // Checks for subscribers first, because raising an event with no handlers would throw
            // a NullReferenceException.
            if (this.SheetDataSetFilled != null)
            {
                SheetDataSetFilled(this, new SheetDataSetFilledEventArgs(dataSet));
            }
        }
        #endregion


        #region BaseReport Members
        public override void SaveToDatabase(IReportDBService reportDBService, IJCProgress progress = null, CancellationToken? cancellationToken = null)
        {
            // The flag stays set after this call, since nothing here resets it.
            DoNotGenerateXltmFile = true; //We do not want to create the XLSM file
            // Must be stored before fetching starts, because SaveSheetToDatabase reads it from
            // inside the event.
            this.m_reportDBService = reportDBService;
            try
            {
                SheetDataSetFilled += SaveSheetToDatabase;
                // The body is empty because the work happens in the event raised during FetchData.
                // The using block only disposes what it returns.
                using (this.FetchData(progress, cancellationToken).CastTo<IDisposable>())
                {
                }
                // Reached only when fetching does not throw, so a failed fetch never marks the
                // report complete.
                reportDBService.CompleteReport();
            }
            finally
            {
                SheetDataSetFilled -= SaveSheetToDatabase;
            }
        }
        #endregion
        private IReportDBService m_reportDBService;

        protected Boolean DoNotGenerateXltmFile { get; set; }

        protected delegate void SheetDataSetFilledEventHandler(object sender, SheetDataSetFilledEventArgs e);

        private void SaveSheetToDatabase(object sender, SheetDataSetFilledEventArgs e)
        {
            // Adds every table of the filled DataSet, in index order, to the service captured by
            // SaveToDatabase.
            for (var i = 0; i < e.SheetDataSet.Tables.Count; i++)
            {
                this.m_reportDBService.Add(e.SheetDataSet.Tables[i]);
            }
        }
    }

    public class SheetDataSetFilledEventArgs : EventArgs
    {
        public SheetDataSetFilledEventArgs(System.Data.DataSet sheetDataSet)
        {
            SheetDataSet = sheetDataSet;
        }

        public System.Data.DataSet SheetDataSet { get; set; }
    }
}
