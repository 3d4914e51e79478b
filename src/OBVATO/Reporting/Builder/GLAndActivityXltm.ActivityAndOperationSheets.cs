/*
 * Builds two worksheets of the GL and activity workbook: one row per detailed activity item, and
 * one row per employee operations record. Both sheets are scoped by the builder's own date range
 * and matter selection. Each method declares its columns with a property selector and a cell
 * format, turns the rows into a DataSet, and hands it to SaveSheet. The format array is taken from
 * the same column list, so formats stay aligned with the columns. The two methods share only
 * builder state (contexts, Dates, MatterIds, m_UseDataConversion) and can be called in either
 * order.
 */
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
        /// <summary>
        /// Works in pages. It counts the matching activities once, then loads them 10,000 at a time
        /// and expands each page into detailed report items. The items pile up in one list in
        /// memory before the sheet is written, so the whole result set is held at once.
        /// </summary>
        protected void PopulateActivitySheet(ExcelFileCreator s, string sheetName, string tmpPath)
        {
            // This first collection is used only to count the matches, and it runs under
            // UnrestrictedContext. The page loads below use Context instead.
            ActivityCollection activities = new ActivityCollection(UnrestrictedContext);
            // The same Criteria object is used for the count and for every page load, so the
            // paging covers exactly the set that was counted.
            Criteria filter = new Criteria();
            AddDateRangeCriteria(filter, EventEntity.Activity, ActivityAttributes.StartTime);
            AddMatterCriteria(filter, EventEntity.Activity, ActivityAttributes.MatterId);

            var activityDetailedList = new List<BTActivityDetailedReportItem>();
            // The count sets how many pages there are. With zero matches the loop never runs, and
            // the sheet is written from an empty list.
            long recordCount = activities.QueryCount(filter);
            // Page size; it is passed on as the row limit for each Load call.
            int chunkSize = 10000;

            // Example: 25,000 records gives offsets 0, 10,000 and 20,000, which is three loads.
            // Each load asks for 10,000 rows, so the last one asks past the end. The offset is a
            // long that is cast to uint at the Load call.
            for (long currentChunk = 0; currentChunk < recordCount; currentChunk += chunkSize)
            {
                // Each page starts with a new collection, so the previous page's entities are not
                // carried into the next load.
                activities = new ActivityCollection(Context);
                // A fixed ascending sort on StandardId keeps the row order the same from one page
                // to the next. Without it, paging by offset could repeat or skip rows between
                // pages.
                activities.SortDescriptor.Add(EventEntity.Activity, StandardAttributes.StandardId, SortOrder.Ascending);
                activities.Load(filter, (uint)currentChunk, (uint)chunkSize);
                // The page's dependencies are loaded before the page goes to the report generator.
                activities.LoadAllDependencies();
                // A fresh progress object and CancellationToken.None are passed in, so this export
                // reports no progress outward and cannot be cancelled partway through.
                activityDetailedList.AddRange(BTActivityReportGenerator.GetActivityDetailedReport(UnrestrictedContext, activities, new JCProgress(), System.Threading.CancellationToken.None));
            }

            // Create a new DataSet and add a new DataTable to it.
            ExcelDataColumns<BTActivityDetailedReportItem> filters = new ExcelDataColumns<BTActivityDetailedReportItem>(this.m_UseDataConversion);
            // Columns appear on the sheet in the order they are added here. That same order also
            // fixes the format array passed to SaveSheet.
            filters.AddColumn(ColumnStrings.Col_Id, CellFormatting.Normal, n => n.Id);
            filters.AddColumn(ColumnStrings.Col_MatterNumber, CellFormatting.Normal, n => n.MatterNumber);
            filters.AddColumn(ColumnStrings.Col_MatterDesc, CellFormatting.Normal, n => n.MatterDescription);
            filters.AddColumn(ColumnStrings.Col_Tarification, CellFormatting.Normal, n => n.Tarification);
            // Identifier columns use Integer formatting, and the matching name columns next to
            // them stay Normal.
            filters.AddColumn(ColumnStrings.Col_ClientId, CellFormatting.Integer, n => n.ClientId);
            filters.AddColumn(ColumnStrings.Col_Client, CellFormatting.Normal, n => n.ClientName);
            filters.AddColumn(ColumnStrings.Col_ERDId, CellFormatting.Integer, n => n.ERDId);
            filters.AddColumn(ColumnStrings.Col_ERD, CellFormatting.Normal, n => n.ERDName);
            filters.AddColumn(ColumnStrings.Col_ERCId, CellFormatting.Integer, n => n.ERCId);
            filters.AddColumn(ColumnStrings.Col_ERC, CellFormatting.Normal, n => n.ERCName);
            filters.AddColumn(ColumnStrings.Col_Planification, CellFormatting.Normal, n => n.Planification);
            filters.AddColumn(ColumnStrings.Col_Description, CellFormatting.Normal, n => n.Description);
            filters.AddColumn(ColumnStrings.Col_Location, CellFormatting.Normal, n => n.Location);
            // Start and End keep their time of day (DateTime), while TecDate, invoice and
            // periodicity dates below are written as plain Date.
            filters.AddColumn(ColumnStrings.Col_Start, CellFormatting.DateTime, n => n.Start);
            filters.AddColumn(ColumnStrings.Col_End, CellFormatting.DateTime, n => n.End);
            filters.AddColumn(ColumnStrings.Col_PlanifiedTime, CellFormatting.Integer, n => n.PlanifiedTime);
            filters.AddColumn(ColumnStrings.Col_TecDate, CellFormatting.Date, n => n.TECDate);
            filters.AddColumn(ColumnStrings.Col_Status, CellFormatting.Normal, n => n.Status);
            // Boolean formatting is applied to the Billed, Billable and HasPeriodicity flags.
            filters.AddColumn(ColumnStrings.Col_Billed, CellFormatting.Boolean, n => n.Billed);
            filters.AddColumn(ColumnStrings.Col_InvoiceDate, CellFormatting.Date, n => n.InvoiceDate);
            filters.AddColumn(ColumnStrings.Col_InvoiceNumber, CellFormatting.Normal, n => n.InvoiceNumber);
            filters.AddColumn(ColumnStrings.Col_TotalFeeTime, CellFormatting.Integer, n => n.TotalFeeTime);
            filters.AddColumn(ColumnStrings.Col_OutlayQuantity, CellFormatting.Integer, n => n.OutlayQuantity);
            // Money values use Amount formatting. Fee time and outlay quantity stay Integer.
            filters.AddColumn(ColumnStrings.Col_OutlayPrice, CellFormatting.Amount, n => n.OutlayPrice);
            filters.AddColumn(ColumnStrings.Col_Total, CellFormatting.Amount, n => n.Total);
            filters.AddColumn(ColumnStrings.Col_FixedTotal, CellFormatting.Amount, n => n.FixedTotal);
            filters.AddColumn(ColumnStrings.Col_Code, CellFormatting.Normal, n => n.Code);
            filters.AddColumn(ColumnStrings.Col_CodeType, CellFormatting.Normal, n => n.CodeType);
            filters.AddColumn(ColumnStrings.Col_FeeOrOutlay, CellFormatting.Normal, n => n.FeeOrOutlay);
            filters.AddColumn(ColumnStrings.Col_Billable, CellFormatting.Boolean, n => n.Billable);
            filters.AddColumn(ColumnStrings.Col_AssigneeId, CellFormatting.Integer, n => n.AssigneeId);
            filters.AddColumn(ColumnStrings.Col_Assignee, CellFormatting.Normal, n => n.AssigneeName);
            filters.AddColumn(ColumnStrings.Col_HasPeriodicity, CellFormatting.Boolean, n => n.HasPeriodicity);
            filters.AddColumn(ColumnStrings.Col_PeriodicityType, CellFormatting.Normal, n => n.PeriodicityType);
            filters.AddColumn(ColumnStrings.Col_PeriodicityCalendar, CellFormatting.Normal, n => n.PeriodicityCalendar);
            filters.AddColumn(ColumnStrings.Col_PeriodicityFrequency, CellFormatting.Normal, n => n.PeriodicityFrequency);
            filters.AddColumn(ColumnStrings.Col_PeriodicityOccurences, CellFormatting.Normal, n => n.PeriodicityOccurences);
            filters.AddColumn(ColumnStrings.Col_PeriodicityStart, CellFormatting.Date, n => n.PeriodicityStart);
            filters.AddColumn(ColumnStrings.Col_PeriodicityEnd, CellFormatting.Date, n => n.PeriodicityEnd);
            filters.AddColumn(ColumnStrings.Col_TimeEntryDate, CellFormatting.Date, n => n.TimeEntryDate);
            filters.AddColumn(ColumnStrings.Col_TimeEntryAmount, CellFormatting.Amount, n => n.TimeEntryAmount);
            filters.AddColumn(ColumnStrings.Col_TimeEntryCode, CellFormatting.Normal, n => n.TimeEntryCode);
            filters.AddColumn(ColumnStrings.Col_TimeEntryEmployeeId, CellFormatting.Integer, n => n.TimeEntryEmployeeId);
            filters.AddColumn(ColumnStrings.Col_TimeEntryEmployee, CellFormatting.Normal, n => n.TimeEntryEmployeeName);
            filters.AddColumn(ColumnStrings.Col_ClassDef, CellFormatting.Normal, n => n.ClassDef);
            filters.AddColumn(ColumnStrings.Col_ClassItem, CellFormatting.Normal, n => n.ClassItem);
            filters.AddColumn(ColumnStrings.Col_NoteDate, CellFormatting.DateTime, n => n.NoteDate);
            filters.AddColumn(ColumnStrings.Col_NoteText, CellFormatting.Normal, n => n.NoteText);

            // Fill the DataSet.
            DataSet activityDataSet = ExcelDataSet.CreateDataSet(filters, activityDetailedList.OfType<BTActivityDetailedReportItem>().ToList(), ModelStrings.Activities);
            // Formats are read back from the column list in the order they were added, so entry i
            // formats column i.
            SaveSheet(s, activityDataSet, filters.Select(n => n.Formatting).ToArray(), tmpPath, sheetName);
        }

        /// <summary>
        /// Runs the employee operations report for the same dates and matters, then writes its rows
        /// one for one with no paging.
        /// </summary>
        protected void PopulateOperationSheet(ExcelFileCreator s, string sheetName, string tmpPath)
        {
            // The report gets this builder's Dates and MatterIds, so both sheets cover the same
            // period and matters.
            AREmployeOperationsReport report = new AREmployeOperationsReport(UnrestrictedContext) { Dates = Dates, MatterIds = MatterIds };
            // Execute the report
            var rp = report.FetchData() as List<RpAREmployeOperations>;
            // Create a new DataSet and add tables to it.
            ExcelDataColumns<RpAREmployeOperations> filters = new ExcelDataColumns<RpAREmployeOperations>(this.m_UseDataConversion);
            // Date comes first, then the employee, then hour and amount totals in the order shown.
            filters.AddColumn(ColumnStrings.Col_Date, CellFormatting.Date, n => n.Date);
            filters.AddColumn(ColumnStrings.Col_Employee, CellFormatting.Normal, n => n.ActorFullName);
            // Hour columns use Amount formatting, the same as the money columns, so fractional
            // hours keep their decimals.
            filters.AddColumn(ColumnStrings.Col_TimeF, CellFormatting.Amount, n => n.HourInvoicable);
            filters.AddColumn(ColumnStrings.Col_TimeNF, CellFormatting.Amount, n => n.HourNotInvoicable);
            filters.AddColumn(ColumnStrings.Col_HourFact, CellFormatting.Amount, n => n.HourInvoiced);
            filters.AddColumn(ColumnStrings.Col_MntInvoiced, CellFormatting.Amount, n => n.MntInvoiced);
            filters.AddColumn(ColumnStrings.Col_MntAdjustement, CellFormatting.Amount, n => n.MntAdjustement);
            filters.AddColumn(ColumnStrings.Col_MntRadiation, CellFormatting.Amount, n => n.MntRadiation);
            filters.AddColumn(ColumnStrings.Col_MntCredit, CellFormatting.Amount, n => n.MntCredited);
            filters.AddColumn(ColumnStrings.Col_TimeWIPCanceled, CellFormatting.Amount, n => n.HourTECCanceled);
            filters.AddColumn(ColumnStrings.Col_MntWIPCanceled, CellFormatting.Amount, n => n.MntTECCanceled);
            filters.AddColumn(ColumnStrings.Col_MntPaid, CellFormatting.Amount, n => n.MntPaid);

            // Unlike the activity sheet, the DataSet table here is named after the sheet itself.
            DataSet operationsDataSet = ExcelDataSet.CreateDataSet(filters, rp, sheetName);
            // The formats come from the column list in AddColumn order, just as for the activity
            // sheet.
            SaveSheet(s, operationsDataSet, filters.Select(n => n.Formatting).ToArray(), tmpPath, sheetName);
        }
    }
}
