using OBVATO.Business.Model;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.LookupObjects;
using OBVATO.Core.Types;
using OBVATO.Utilities.Compatibility;
using OBVATO.Utilities.Excel;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace OBVATO.Reporting.Builder
{
    public partial class GLAndActivityXltm : BaseXltmReport, IReportBuilder
    {
        protected void PopulateActivitySheet(ExcelFileCreator s, string sheetName, string tmpPath)
        {
            ActivityCollection activities = new ActivityCollection(UnrestrictedContext);
            Criteria filter = new Criteria();
            AddDateRangeCriteria(filter, EventEntity.Activity, ActivityAttributes.StartTime);
            AddMatterCriteria(filter, EventEntity.Activity, ActivityAttributes.MatterId);

            var activityDetailedList = new List<BTActivityDetailedReportItem>();
            // The row count is taken with UnrestrictedContext, while each batch below is loaded
            // with Context. The count alone decides how many batches are requested.
            long recordCount = activities.QueryCount(filter);
            int chunkSize = 10000;

            // Batches are fixed at 10000 rows. For example, 25000 matching activities give offsets
            // 0, 10000 and 20000, and the last batch holds 5000 rows. A count of zero skips the
            // loop and the sheet gets only its headers.
            for (long currentChunk = 0; currentChunk < recordCount; currentChunk += chunkSize)
            {
                // A fresh collection is used for each batch so that each load returns only that
                // batch's rows, not the rows of earlier batches as well.
                activities = new ActivityCollection(Context);
                // The id is added as a sort key so that every batch takes its offset within the
                // same row order. Without a fixed order, batches could skip or repeat rows.
                activities.SortDescriptor.Add(EventEntity.Activity, StandardAttributes.StandardId, SortOrder.None);
                // The casts keep values in range only while the offset and count fit in a uint.
                activities.Load(filter, (uint)currentChunk, (uint)chunkSize);
                // Dependencies are loaded before the generator runs because the generated items
                // read Matter, Client, Erd, Erc, Assignee and Employee through the activity.
                activities.LoadAllDependencies();
                activityDetailedList.AddRange(BTActivityReportGenerator.GetActivityDetailedReport(UnrestrictedContext, activities, new JCProgress()));
            }

            // Create a new DataSet and add a new DataTable to it.
            ExcelDataColumns<BTActivityDetailedReportItem> filters = new ExcelDataColumns<BTActivityDetailedReportItem>(this.m_UseDataConversion);
            // Convert.ToInt32 throws if an id is not numeric or is outside the int range, and that
            // stops the whole export.
            filters.AddColumn(ColumnStrings.Col_Id, CellFormatting.Normal, n => Convert.ToInt32(n.Activity.Event.StandardId));
            filters.AddColumn(ColumnStrings.Col_MatterNumber, CellFormatting.Normal, n => n.Activity.Matter.StandardId);
            filters.AddColumn(ColumnStrings.Col_MatterDesc, CellFormatting.Normal, n => n.Activity.Matter.StandardName);
            filters.AddColumn(ColumnStrings.Col_Tarification, CellFormatting.Normal, n => EnumTools.GetDescription<EventAttributesExtension.Tarification>(n.TarificationNr));
            filters.AddColumn(ColumnStrings.Col_ClientId, CellFormatting.Integer, n => Convert.ToInt32(n.Activity.Client.StandardId));
            filters.AddColumn(ColumnStrings.Col_Client, CellFormatting.Normal, n => n.Activity.Client.StandardName);
            filters.AddColumn(ColumnStrings.Col_ERDId, CellFormatting.Integer, n => Convert.ToInt32(n.Activity.Erd.StandardId));
            filters.AddColumn(ColumnStrings.Col_ERD, CellFormatting.Normal, n => n.Activity.Erd.StandardName);
            filters.AddColumn(ColumnStrings.Col_ERCId, CellFormatting.Integer, n => Convert.ToInt32(n.Activity.Erc.StandardId));
            filters.AddColumn(ColumnStrings.Col_ERC, CellFormatting.Normal, n => n.Activity.Erc.StandardName);
            filters.AddColumn(ColumnStrings.Col_Planification, CellFormatting.Normal, n => n.Activity.Planification.Name);
            filters.AddColumn(ColumnStrings.Col_Description, CellFormatting.Normal, n => n.Activity.Event.StandardName);
            filters.AddColumn(ColumnStrings.Col_Location, CellFormatting.Normal, n => n.Activity.Location);
            filters.AddColumn(ColumnStrings.Col_Start, CellFormatting.DateTime, n => GetActivityStart(n.Activity));
            filters.AddColumn(ColumnStrings.Col_End, CellFormatting.DateTime, n => GetActivityEnd(n.Activity));
            filters.AddColumn(ColumnStrings.Col_PlanifiedTime, CellFormatting.Integer, n => FormatTime(n.Activity.PlannedTime));
            filters.AddColumn(ColumnStrings.Col_TecDate, CellFormatting.Date, n => GetTecDate(n.StatusDates));
            filters.AddColumn(ColumnStrings.Col_Status, CellFormatting.Normal, n => n.Status);
            filters.AddColumn(ColumnStrings.Col_Billed, CellFormatting.Boolean, n => n.Activity.Billed);
            filters.AddColumn(ColumnStrings.Col_InvoiceDate, CellFormatting.Date, n => GetInvoiceDate(n.StatusDates));
            filters.AddColumn(ColumnStrings.Col_InvoiceNumber, CellFormatting.Normal, n => GetInvoiceNumber(n.StatusDates));
            filters.AddColumn(ColumnStrings.Col_TotalFeeTime, CellFormatting.Integer, n => FormatTime(GetTotalFeeTime(n)));
            filters.AddColumn(ColumnStrings.Col_OutlayQuantity, CellFormatting.Integer, n => n.OutlayInfo.Quantity);
            filters.AddColumn(ColumnStrings.Col_OutlayPrice, CellFormatting.Amount, n => n.OutlayInfo.Amount);
            filters.AddColumn(ColumnStrings.Col_Total, CellFormatting.Amount, n => GetTotal(n));
            filters.AddColumn(ColumnStrings.Col_FixedTotal, CellFormatting.Amount, n => GetFixedTotal(n));
            filters.AddColumn(ColumnStrings.Col_Code, CellFormatting.Normal, n => GetCodeNr(n));
            filters.AddColumn(ColumnStrings.Col_CodeType, CellFormatting.Normal, n => GetCodeType(n));
            filters.AddColumn(ColumnStrings.Col_FeeOrOutlay, CellFormatting.Normal, n => GetFeeOrOutlay(n));
            filters.AddColumn(ColumnStrings.Col_Billable, CellFormatting.Boolean, n => n.Activity.Billable);
            filters.AddColumn(ColumnStrings.Col_AssigneeId, CellFormatting.Integer, n => Convert.ToInt32(n.Activity.Assignee.StandardId));
            filters.AddColumn(ColumnStrings.Col_Assignee, CellFormatting.Normal, n => n.Activity.Assignee.StandardName);
            // The periodicity columns below give an empty string when an item has no periodicity,
            // so a recurring activity and a one-time activity have the same number of cells.
            filters.AddColumn(ColumnStrings.Col_HasPeriodicity, CellFormatting.Boolean, n => n.Periodicity != null);
            filters.AddColumn(ColumnStrings.Col_PeriodicityType, CellFormatting.Normal, n => n.Periodicity != null ? n.Periodicity.Event.StandardName : string.Empty);
            filters.AddColumn(ColumnStrings.Col_PeriodicityCalendar, CellFormatting.Normal, n => n.Periodicity != null ? n.Periodicity.RecCalculationType : string.Empty);
            filters.AddColumn(ColumnStrings.Col_PeriodicityFrequency, CellFormatting.Normal, n => n.Periodicity != null ? n.Periodicity.Detail.RFrequency.ToString() : string.Empty);
            filters.AddColumn(ColumnStrings.Col_PeriodicityOccurences, CellFormatting.Normal, n => n.Periodicity != null ? n.Periodicity.Count.ToString() : string.Empty);
            // Dates are passed through FormatDate here, unlike the other date columns, so that the
            // empty-string case and the dated case are both strings.
            filters.AddColumn(ColumnStrings.Col_PeriodicityStart, CellFormatting.Date, n => n.Periodicity != null ? FormatDate(n.Periodicity.Start) : string.Empty);
            filters.AddColumn(ColumnStrings.Col_PeriodicityEnd, CellFormatting.Date, n => n.Periodicity != null ? FormatDate(n.Periodicity.End) : string.Empty);
            filters.AddColumn(ColumnStrings.Col_TimeEntryDate, CellFormatting.Date, n => n.Activity.EntryDatetime);
            filters.AddColumn(ColumnStrings.Col_TimeEntryAmount, CellFormatting.Amount, n => Convert.ToDouble(n.Activity.TotalEntryAmount));
            filters.AddColumn(ColumnStrings.Col_TimeEntryCode, CellFormatting.Normal, n => n.Activity.EntryCode);
            filters.AddColumn(ColumnStrings.Col_TimeEntryEmployeeId, CellFormatting.Integer, n => Convert.ToInt32(n.Activity.Employee.StandardId));
            filters.AddColumn(ColumnStrings.Col_TimeEntryEmployee, CellFormatting.Normal, n => n.Activity.Employee.StandardName);
            filters.AddColumn(ColumnStrings.Col_ClassDef, CellFormatting.Normal, n => GetActivityClassDef(n.Activity));
            filters.AddColumn(ColumnStrings.Col_ClassItem, CellFormatting.Normal, n => GetActivityClassItem(n.Activity));
            filters.AddColumn(ColumnStrings.Col_NoteDate, CellFormatting.DateTime, n => n.Activity.NoteDate);
            filters.AddColumn(ColumnStrings.Col_NoteText, CellFormatting.Normal, n => n.Activity.Note);

            // Fill the DataSet.
            DataSet activityDataSet = ExcelDataSet.CreateDataSet(filters, activityDetailedList.OfType<BTActivityDetailedReportItem>().ToList(), ModelStrings.Activities);
            // The formatting array follows the order of the AddColumn calls. To move a column,
            // move its AddColumn line, and the format moves with it.
            SaveSheet(s, activityDataSet, filters.Select(n => n.Formatting).ToArray(), tmpPath, sheetName);
        }

        protected void PopulateOperationSheet(ExcelFileCreator s, string sheetName, string tmpPath)
        {
            // The operations report is given the same Dates and MatterIds as the activity sheet,
            // so both sheets cover the same period and the same matters.
            AREmployeOperationsReport report = new AREmployeOperationsReport(UnrestrictedContext) { Dates = Dates, MatterIds = MatterIds };
            // Execute the report
            var rp = report.FetchData() as List<RpAREmployeOperations>;
            // Create a new DataSet and add tables to it.
            ExcelDataColumns<RpAREmployeOperations> filters = new ExcelDataColumns<RpAREmployeOperations>(this.m_UseDataConversion);
            filters.AddColumn(ColumnStrings.Col_Date, CellFormatting.Date, n => n.Date);
            filters.AddColumn(ColumnStrings.Col_Employee, CellFormatting.Normal, n => n.Employee.StandardName);
            filters.AddColumn(ColumnStrings.Col_TimeF, CellFormatting.Amount, n => n.TimeF);
            filters.AddColumn(ColumnStrings.Col_TimeNF, CellFormatting.Amount, n => n.TimeNF);
            filters.AddColumn(ColumnStrings.Col_HourFact, CellFormatting.Amount, n => n.HourFact);
            filters.AddColumn(ColumnStrings.Col_MntInvoiced, CellFormatting.Amount, n => n.MntInvoiced);
            filters.AddColumn(ColumnStrings.Col_MntAdjustement, CellFormatting.Amount, n => n.MntAdjustement);
            filters.AddColumn(ColumnStrings.Col_MntRadiation, CellFormatting.Amount, n => n.MntRadiation);
            filters.AddColumn(ColumnStrings.Col_MntCredit, CellFormatting.Amount, n => n.MntCredit);
            filters.AddColumn(ColumnStrings.Col_TimeWIPCanceled, CellFormatting.Amount, n => n.TimeWIPCanceled);
            filters.AddColumn(ColumnStrings.Col_MntWIPCanceled, CellFormatting.Amount, n => n.MntWIPCanceled);
            filters.AddColumn(ColumnStrings.Col_MntPaid, CellFormatting.Amount, n => n.MntPaid);

            // The table is named after the sheet, while the activity table uses
            // ModelStrings.Activities as its name.
            DataSet operationsDataSet = ExcelDataSet.CreateDataSet(filters, rp, sheetName);
            // The same column-order rule applies here: the formats line up with the AddColumn
            // calls above.
            SaveSheet(s, operationsDataSet, filters.Select(n => n.Formatting).ToArray(), tmpPath, sheetName);
        }
    }
}
