/*
 * Builds a detailed report of activities for a collection view and exports it to an Excel
 * template. LoadReport opens a progress dialog whose start action runs DoLoadReport on a
 * background task and whose cancel action signals a cancellation token that both actions share;
 * the dialog is ended once that task finishes, however it finishes. DoLoadReport loads the
 * activities in blocks of ids together with their dependencies, has the report generator turn each
 * block into report rows, and only replaces Collection after every block is done.
 * ExecuteExportToExcel maps each field of a report row to an Excel column, writes Collection to a
 * temporary template file and opens it. Both GetId and the export rely on Collection holding
 * BTActivityDetailedReportItem rows.
 */
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Types;
using OBVATO.Core.UI;
using OBVATO.Utilities.Excel;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Helpers;
using OBVATO.Utilities.Logging;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace OBVATO.Business.UI
{
    using OBVATO.Business.Model;
    using Properties;

    /// <summary>
    /// Collection view whose items are the rows built by DoLoadReport; each row is identified by
    /// its Id.
    /// </summary>
    public class ActivityDetailedReportView : JCCollectionView
    {
        /// <summary>
        /// Backs the Log property; stays null until Log is first read.
        /// </summary>
        private Logger m_logger;

        /// <summary>
        /// Only the context reaches the base class; its first and third arguments are passed as
        /// null.
        /// </summary>
        public ActivityDetailedReportView(Context context) : base(null, context, null)
        {
            ModelUniqueTag = "ActivityDetailedReportView";
        }
        
        //-------------------------------------------------------------------------------------------
        protected override object GetId(object item)
        {
            // Any item that is not a BTActivityDetailedReportItem makes this cast throw an
            // InvalidCastException.
            return ((BTActivityDetailedReportItem)item).Id;
        }
        //-------------------------------------------------------------------------------------------
        public bool LoadReport(IEnumerable<int> activitiesIds = null)
        {
            // One token source is shared by the start and cancel actions below: the cancel action
            // signals it and DoLoadReport checks it between blocks and passes it on to the report
            // generator.
            CancellationTokenSource cancelReport = new CancellationTokenSource();

            // Progress model for one report run; its Progress object is the one DoLoadReport
            // advances, one step per block of ids.
            JCProgressModel m_Progress = new JCProgressModel(new JCProgress());
            m_Progress.Title = BUIStrings.ActivityDetailedReportTitle;
            m_Progress.Progress.Description = UIStrings.Initialization;
            // The load runs through Task.Factory.StartNew, not on the caller's thread.
            // ContinueWith with no options runs whether the load completes, throws or is
            // cancelled, so End is reached in every case.
            m_Progress.OnStartAction = () =>
            {
                Task.Factory.StartNew(() =>
                {
                    DoLoadReport(activitiesIds, m_Progress.Progress, cancelReport.Token);

                }).ContinueWith((x) =>
                {
                    m_Progress.End();
                });
            };
            // Cancelling only sets the token. The load stops at the next block check or when the
            // generator notices the token, and End is then called by the continuation above.
            m_Progress.OnCancelAction = () =>
            {
                Task.Factory.StartNew(() =>
                {
                    cancelReport.Cancel();
                });

            };

            // The return value is whatever the progress model's Start reports; it is not a result
            // of the load itself, which happens inside the start action.
            return m_Progress.Start();
        }
        //-------------------------------------------------------------------------------------------
        protected virtual void DoLoadReport(IEnumerable<int> activityIds, JCProgress progress, CancellationToken cancelToken)
        {
            try
            {
                List<BTActivityDetailedReportItem> report = new List<BTActivityDetailedReportItem>();

                // Count enumerates the id sequence once and Partition enumerates it again, so a
                // lazily computed sequence is evaluated twice.
                long total = activityIds.Count();
                // Each block of up to 10,000 ids becomes one In criterion and one load of
                // activities with their dependencies.
                int blockSize = 10000;

                // Progress is counted in ids, so 25,000 ids give a maximum of 25,000.
                progress.Maximum = total;
                progress.Value = 0;

                foreach (IEnumerable<int> curActivityIdsBock in activityIds.Partition(blockSize))
                {
                    // Returning here leaves Collection as it was; rows gathered from earlier
                    // blocks live only in the local list and are dropped.
                    if (cancelToken.IsCancellationRequested)
                        return;
                    // A new collection for each block, so activities and their loaded dependencies
                    // are not carried from one block into the next.
                    ActivityCollection activities = new ActivityCollection(Context);
                    // Sort activities by Id to be sure all updates are taken into account when we will add entry to the
                    // report.
                    activities.SortDescriptor.Add(EventEntity.Activity, StandardAttributes.Id, SortOrder.Ascending);
                    //Load the activities
                    activities.Load(new Criterion(EventEntity.Activity, StandardAttributes.Id, curActivityIdsBock.ToArray(),
                                                  Criterion.Operators.In), 0, 0);
                    //Load the dependencies for the activity to ensure the fastest load 
                    //when building the report
                    activities.LoadAllDependencies();
                    // The generator gets its own new progress object and the dialog's token, so the
                    // dialog is not updated inside a block and cancelling the dialog reaches the
                    // generator, which then returns null.
                    List<BTActivityDetailedReportItem> blockReport = BTActivityReportGenerator.GetActivityDetailedReport(Context, activities, new JCProgress(), cancelToken);
                    // A null block also ends the run without assigning Collection, for the same
                    // reason as the token check above.
                    if (blockReport == null)
                        return;
                    // Rows are appended in block order, and within a block in the order the
                    // generator returns them.
                    report.AddRange(blockReport);
                    // The value moves by the full block size for every block, so with 25,000 ids
                    // it goes 10,000, 20,000 and then 30,000.
                    progress.Value += blockSize;
                }
                // Collection is assigned only here, after every block has been processed, so the
                // view shows either its previous contents or the complete new report, never part
                // of one.
                Collection = report;
            }
            catch (Exception e)
            {
                // Any exception from loading or generating is reported to the user by its message
                // only; Collection is not assigned in that case.
                JCMsgBox.ShowError(e.Message);
            }

        }
        //-------------------------------------------------------------------------------------------
        protected override void ExecuteExportToExcel(object parameter)
        {
            //Global columns list
            ExcelDataColumns<BTActivityDetailedReportItem> columns = new ExcelDataColumns<BTActivityDetailedReportItem>();

            //Building the global Activities columns list

            #region the columns list

            columns.AddColumn(ColumnStrings.Col_Id, CellFormatting.General,
                              new FuncExcelColumnValue<BTActivityDetailedReportItem>(x => x.Id));
            // Each AddColumn call appends one column, so the order of these calls is the column
            // order of the sheet.
            columns.AddColumn(ColumnStrings.Col_MatterNumber, CellFormatting.General,
                              new FuncExcelColumnValue<BTActivityDetailedReportItem>(x => x.MatterNumber));
            columns.AddColumn(ColumnStrings.Col_MatterDesc, CellFormatting.General,
                              new FuncExcelColumnValue<BTActivityDetailedReportItem>(x => x.MatterDescription));
            columns.AddColumn(ColumnStrings.Col_Tarification, CellFormatting.General,
                              new FuncExcelColumnValue<BTActivityDetailedReportItem>(x => x.Tarification));
            columns.AddColumn(ColumnStrings.Col_ClientId, CellFormatting.General,
                              new FuncExcelColumnValue<BTActivityDetailedReportItem>(x => x.ClientId));
            columns.AddColumn(ColumnStrings.Col_Client, CellFormatting.General,
                              new FuncExcelColumnValue<BTActivityDetailedReportItem>(x => x.ClientName));
            columns.AddColumn(ColumnStrings.Col_ERDId, CellFormatting.General,
                              new FuncExcelColumnValue<BTActivityDetailedReportItem>(x => x.ERDId));
            columns.AddColumn(ColumnStrings.Col_ERD, CellFormatting.General,
                              new FuncExcelColumnValue<BTActivityDetailedReportItem>(x => x.ERDName));
            columns.AddColumn(ColumnStrings.Col_ERCId, CellFormatting.General,
                              new FuncExcelColumnValue<BTActivityDetailedReportItem>(x => x.ERCId));
            columns.AddColumn(ColumnStrings.Col_ERC, CellFormatting.General,
                              new FuncExcelColumnValue<BTActivityDetailedReportItem>(x => x.ERCName));
            columns.AddColumn(ColumnStrings.Col_Planification, CellFormatting.General,
                              new FuncExcelColumnValue<BTActivityDetailedReportItem>(x => x.Planification));
            columns.AddColumn(ColumnStrings.Col_Description, CellFormatting.General,
                              new FuncExcelColumnValue<BTActivityDetailedReportItem>(x => x.Description));
            columns.AddColumn(ColumnStrings.Col_Location, CellFormatting.General,
                              new FuncExcelColumnValue<BTActivityDetailedReportItem>(x => x.Location));
            // Start, End, TECDate, PeriodicityStart, PeriodicityEnd and TimeEntryDate are the six
            // columns given DateTime formatting; each of the other 36 uses General.
            columns.AddColumn(ColumnStrings.Col_Start, CellFormatting.DateTime,
                              new FuncExcelColumnValue<BTActivityDetailedReportItem>(x => x.Start));
            columns.AddColumn(ColumnStrings.Col_End, CellFormatting.DateTime,
                              new FuncExcelColumnValue<BTActivityDetailedReportItem>(x => x.End));
            // PlanifiedTime is written with General formatting, not DateTime, like the totals and
            // amounts after it.
            columns.AddColumn(ColumnStrings.Col_PlanifiedTime, CellFormatting.General,
                              new FuncExcelColumnValue<BTActivityDetailedReportItem>(x => x.PlanifiedTime));
            columns.AddColumn(ColumnStrings.Col_TecDate, CellFormatting.DateTime,
                              new FuncExcelColumnValue<BTActivityDetailedReportItem>(x => x.TECDate));
            columns.AddColumn(ColumnStrings.Col_Status, CellFormatting.General,
                              new FuncExcelColumnValue<BTActivityDetailedReportItem>(x => x.Status));
            columns.AddColumn(ColumnStrings.Col_Billed, CellFormatting.General,
                              new FuncExcelColumnValue<BTActivityDetailedReportItem>(x => x.Billed));
            columns.AddColumn(ColumnStrings.Col_TotalFeeTime, CellFormatting.General,
                              new FuncExcelColumnValue<BTActivityDetailedReportItem>(x => x.TotalFeeTime));
            columns.AddColumn(ColumnStrings.Col_OutlayQuantity, CellFormatting.General,
                              new FuncExcelColumnValue<BTActivityDetailedReportItem>(x => x.OutlayQuantity));
            columns.AddColumn(ColumnStrings.Col_OutlayPrice, CellFormatting.General,
                              new FuncExcelColumnValue<BTActivityDetailedReportItem>(x => x.OutlayPrice));
            columns.AddColumn(ColumnStrings.Col_Total, CellFormatting.General,
                              new FuncExcelColumnValue<BTActivityDetailedReportItem>(x => x.Total));
            columns.AddColumn(ColumnStrings.Col_FixedTotal, CellFormatting.General,
                              new FuncExcelColumnValue<BTActivityDetailedReportItem>(x => x.FixedTotal));
            columns.AddColumn(ColumnStrings.Col_Code, CellFormatting.General,
                              new FuncExcelColumnValue<BTActivityDetailedReportItem>(x => x.Code));
            columns.AddColumn(ColumnStrings.Col_CodeType, CellFormatting.General,
                              new FuncExcelColumnValue<BTActivityDetailedReportItem>(x => x.CodeType));
            columns.AddColumn(ColumnStrings.Col_FeeOrOutlay, CellFormatting.General,
                              new FuncExcelColumnValue<BTActivityDetailedReportItem>(x => x.FeeOrOutlay));
            columns.AddColumn(ColumnStrings.Col_Billable, CellFormatting.General,
                              new FuncExcelColumnValue<BTActivityDetailedReportItem>(x => x.Billable));
            columns.AddColumn(ColumnStrings.Col_AssigneeId, CellFormatting.General,
                              new FuncExcelColumnValue<BTActivityDetailedReportItem>(x => x.AssigneeId));
            columns.AddColumn(ColumnStrings.Col_Assignee, CellFormatting.General,
                              new FuncExcelColumnValue<BTActivityDetailedReportItem>(x => x.AssigneeName));
            columns.AddColumn(ColumnStrings.Col_HasPeriodicity, CellFormatting.General,
                              new FuncExcelColumnValue<BTActivityDetailedReportItem>(x => x.HasPeriodicity));
            columns.AddColumn(ColumnStrings.Col_PeriodicityType, CellFormatting.General,
                              new FuncExcelColumnValue<BTActivityDetailedReportItem>(x => x.PeriodicityType));
            columns.AddColumn(ColumnStrings.Col_PeriodicityCalendar, CellFormatting.General,
                              new FuncExcelColumnValue<BTActivityDetailedReportItem>(x => x.PeriodicityCalendar));
            columns.AddColumn(ColumnStrings.Col_PeriodicityFrequency, CellFormatting.General,
                              new FuncExcelColumnValue<BTActivityDetailedReportItem>(x => x.PeriodicityFrequency));
            columns.AddColumn(ColumnStrings.Col_PeriodicityOccurences, CellFormatting.General,
                              new FuncExcelColumnValue<BTActivityDetailedReportItem>(x => x.PeriodicityOccurences));
            columns.AddColumn(ColumnStrings.Col_PeriodicityStart, CellFormatting.DateTime,
                              new FuncExcelColumnValue<BTActivityDetailedReportItem>(x => x.PeriodicityStart));
            columns.AddColumn(ColumnStrings.Col_PeriodicityEnd, CellFormatting.DateTime,
                              new FuncExcelColumnValue<BTActivityDetailedReportItem>(x => x.PeriodicityEnd));
            // The time entry columns close the sheet and read their values from the same report
            // row as the activity columns before them.
            columns.AddColumn(ColumnStrings.Col_TimeEntryDate, CellFormatting.DateTime,
                              new FuncExcelColumnValue<BTActivityDetailedReportItem>(x => x.TimeEntryDate));
            columns.AddColumn(ColumnStrings.Col_TimeEntryAmount, CellFormatting.General,
                              new FuncExcelColumnValue<BTActivityDetailedReportItem>(x => x.TimeEntryAmount));
            columns.AddColumn(ColumnStrings.Col_TimeEntryCode, CellFormatting.General,
                              new FuncExcelColumnValue<BTActivityDetailedReportItem>(x => x.TimeEntryCode));
            columns.AddColumn(ColumnStrings.Col_TimeEntryEmployeeId, CellFormatting.General,
                              new FuncExcelColumnValue<BTActivityDetailedReportItem>(x => x.TimeEntryEmployeeId));
            columns.AddColumn(ColumnStrings.Col_TimeEntryEmployee, CellFormatting.General,
                              new FuncExcelColumnValue<BTActivityDetailedReportItem>(x => x.TimeEntryEmployeeName));

            #endregion

            //Get the collection 
            DataSet reportDataset = ExcelDataSet.CreateDataSet(columns, Collection.OfType<BTActivityDetailedReportItem>().ToList(), ModelStrings.Activities);

            // Save report to temp folder and delete it when it is closed
            string fileName = Path.Combine(Path.GetTempPath(), ModelStrings.Activities + ".xltm");

            // The template flag matches the .xltm name chosen above. That name depends only on the
            // temp folder and ModelStrings.Activities, so every export writes to the same file
            // path.
            ExcelFileCreator converter = new ExcelFileCreator { IsTemplate = true };
            // The format array is built from the same columns list in the same order, so the n-th
            // format applies to the n-th column of the data set.
            converter.ExportDataSet(reportDataset, columns.Select(x => x.Format).ToArray(), fileName);

            // The file is started by its path, so it opens in the program the system uses for that
            // file type; Process.Start returns without waiting for that program to close.
            Process.Start(fileName);
            // The file is passed to the helper right after it is started, while it may still be
            // open in the other program.
            FileHelper.DeleteOrRetry(fileName, 5000, 20);

        }
        //-------------------------------------------------------------------------------------------

        #region Properties

        //-------------------------------------------------------------------------------------------
        private Logger Log
        {
            // The logger is created on first access and cached in m_logger, so every later read
            // returns the same instance.
            get { return m_logger ?? (m_logger = Logger.GetLogger("ActivityDetailedReportView")); }
        }
        #endregion
    }
}
