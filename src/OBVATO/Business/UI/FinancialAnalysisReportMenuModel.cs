/*
 * Tile that generates the general ledger and activity Excel report and opens it in Excel. The
 * command asks for report parameters. Then, under the report's language culture, it starts a
 * progress model. The progress model's start action fetches the data on a background task and
 * writes a returned stream to a temp file. A continuation then opens that file, ends the progress
 * and shows any task error.
 */
using System;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;
using OBVATO.Reporting;
using OBVATO.Reporting.Builder;
using OBVATO.Reporting.Resources;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using System.IO;
using OBVATO.Core.Utils;
using System.Threading.Tasks;
using OBVATO.Core.Types;
using OBVATO.ValriRio.Excel;

namespace OBVATO.Business.UI
{
    public class FinancialAnalysisReportMenuModel : JCTileItemMenuModel
    {
        private int[] m_MatterIds;

        public FinancialAnalysisReportMenuModel(int[] matterIds, Context context, JCContainerManager containerManager = null)
            : base(BUIStrings.FinancialAnalysisTxt, context, containerManager)
        {
            m_MatterIds = matterIds;

            Icon = new JCIcon("ExcelIcon");
            DoCommand = new NamedRelayCommand(BUIStrings.FinancialAnalysisTxt, ExecuteReportExcelCommand, null, -1340, 1);
        }

        private void ExecuteReportExcelCommand(object parameter)
        {
            try
            {
                GLAndActivityXltm report = new GLAndActivityXltm(Context); ;
                // A false result from the parameter step ends the command without generating
                // anything.
                if (!ReportTemplateHelper.SetReportParams(Context, report))
                {
                    return;
                }

                using (new OverrideCurrentUICulture(ContextCultureInfoHelper.CreateCulture(Context, report.LanguageCode)))
                {
                    // Shared by the background task and its continuation through the closure. It
                    // stays empty when the fetch returns something other than a stream, so no file
                    // is opened.
                    var tempFile = "";
                    var m_Progress = new JCProgressModel(new JCProgress(), null);
                    m_Progress.Title = JCReportingStrings.GLAndActivityXltmTitle;
                    m_Progress.Progress.Reset(JCReportingStrings.TxtGeneratingReport);

                    m_Progress.OnStartAction = () =>
                    {
                        Task.Factory.StartNew(() =>
                        {
                            var result = report.FetchData(m_Progress.Progress);
                            if (result is Stream)
                            {
                                tempFile = Path.GetTempFileName();
                                using (FileStream fileStream = new FileStream(tempFile, FileMode.Create, FileAccess.Write))
                                {
                                    result.CastTo<Stream>().CopyTo(fileStream);
                                }
                            }

                        }).ContinueWith((x) =>
                        {
                            // The continuation runs whether the fetch succeeded or faulted, so the
                            // progress always ends; an error message is shown only after End.
                            m_Progress.Progress.Reset(BUIStrings.OpeningFileInExcel);
                            if (!string.IsNullOrEmpty(tempFile) && System.IO.File.Exists(tempFile))
                                ExcelApplicationHelper.OpenDocument(tempFile);

                            m_Progress.End();
                            if (x.IsFaulted)
                                JCMsgBox.ShowError(x.Exception.GetBaseException().Message);
                        });
                    };
                    m_Progress.Start();
                }
            }
            catch (Exception e)
            {
                // Catches only failures raised before or while starting the progress; exceptions
                // thrown inside the task surface through IsFaulted in the continuation instead.
                JCMsgBox.ShowError(e.Message);
            }
        }
    }
}
