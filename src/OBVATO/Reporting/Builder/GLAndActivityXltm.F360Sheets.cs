/*
 * Fills single worksheets of the F360 workbook. Each method builds a Criteria from the selected
 * matters, activities or dates in the shared state (Context, MatterIds, ActivityIds, Dates). It
 * then fetches report rows through the business-tool classes and maps them onto a column set from
 * BTExcelColumns, honouring m_UseDataConversion. The rows go into a DataSet that is passed to
 * SaveSheet along with the columns' formats. The customer and supplier aging sheets page through
 * the database in chunks of 999 rows, all appended to one DataSet. For TEC sheets, the context's
 * restriction level decides whether any rows are fetched.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using OBVATO.Business.Model;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Core.BusinessTools.Query;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Reporting.Builder;
using OBVATO.Utilities.Excel;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Reporting.Builder
{
    public partial class GLAndActivityXltm : BaseXltmReport, IReportBuilder
    {
        #region F360 GL Xltm Report Generation

        //Print various sheets if this xltm template

        #region EXCEL

        protected void PopulateF360CorpoSheet(ExcelFileCreator s, string sheetName, string tmpPath)
        {
            // The matter filter is added by AddMatterCriteria on the Matter entity's ID. All other
            // query arguments for the corpo report are null or zero.
            Criteria criteria = new Criteria();
            AddMatterCriteria(criteria, IndexedDataEntity.Matter, StandardAttributes.ID);

            var corpoMatterReport = BTMatter.GetCorpoMatterReportList(Context, null, null, null, criteria, null, 0, 0);

            var columns = BTExcelColumns.GetCorpoMatterColumns(Context, m_UseDataConversion);
            // The item list is materialised with ToList because CreateDataSet takes a list.
            var dataSet = ExcelDataSet.CreateDataSet(columns, corpoMatterReport.ToList(), ModelStrings.Matters);

            // Formats are taken from the same column list that built the DataSet, in the same
            // order, so each format lines up with its column.
            SaveSheet(s, dataSet, columns.Select(x => x.Format).ToArray(), tmpPath, sheetName);
        }

        protected void PopulateF360EmployeesSheet(ExcelFileCreator s, string sheetName, string tmpPath)
        {
            DataSet ds;

            // The service returns the column definitions and fills ds through the out parameter.
            // The two must be used together, because the formats come from the returned columns.
            var excelColumns = _gLAndActivityReportService.F360EmployeeReportGenerate(MatterIds, m_UseDataConversion, out ds);

            SaveSheet(s, ds, excelColumns.Select(x => x.Format).ToArray(), tmpPath, sheetName);
        }

        protected void PopulateF360TecTousSheet(ExcelFileCreator s, string sheetName,
            string tmpPath)
        {
            Criteria criteria = new Criteria();
            AddMatterCriteria(criteria, IndexedDataEntity.Matter, StandardAttributes.ID);

            // The TEC query ANDs three parts together: activity criteria bounded by Dates.End, the
            // TEC restriction for the current Context, and the matter filter built above.
            ICriteria tecCriteria = BTCriteria.JoinCriteria(new ICriteria[]
            {
                BTActivity.GetTECIndexedActitiyAdditionalCriteria(null, Dates.End, Context, false, false),
                BTTEC.GetTECRestriction(Context),
                criteria,
            });

            // This starts as an empty list, so the sheet is still built with the full column set
            // when no rows are fetched.
            var tecCollection = new List<TECReportItem>();

            // check context restriction 
            if (Context.GetCurrentRestrictionStats() == RestrictionLevel.Unrestricted)
            {
                var ageReport = BTTEC.GetTECReportList(Context, null, null, null, tecCriteria, null, 0, 0);
                // OfType keeps only TECReportItem entries and drops any other item type the report
                // list may hold.
                tecCollection = ageReport.OfType<TECReportItem>().ToList();
            }

            var columns = BTExcelColumns.GetTecDetailColumns(Context, m_UseDataConversion);

            // Classification columns are appended to the base columns. This must happen before
            // CreateDataSet and before the formats are taken, or the data and formats would not
            // match.
            AddMatterTECIClassificationColumns(columns, Context);
            AddActivityTECIClassificationColumns(columns, Context);

            var dataSet = ExcelDataSet.CreateDataSet(columns, tecCollection, ModelStrings.Tecs);

            SaveSheet(s, dataSet, columns.Select(x => x.Format).ToArray(), tmpPath, sheetName);
        }

        protected void PopulateF360TecAgingSheet(ExcelFileCreator s, TECAgingReportType reportType,
            string sheetName, string tmpPath)
        {
            Criteria criteria = new Criteria();
            AddMatterCriteria(criteria, IndexedDataEntity.Matter, StandardAttributes.ID);

            var tecCollection = new List<TECAgingReportItem>();

            // check context restriction 
            RestrictionLevel restrictionLevel = Context.GetCurrentRestrictionStats();

            // Rows are fetched when the context is unrestricted. Under a restriction, only the
            // Matter and Client report types fetch rows. For example, restricted with Matter gives
            // !(true && false), which is true, so rows are fetched. Restricted with any type other
            // than Matter or Client gives false, and the list stays empty.
            if (!(restrictionLevel != RestrictionLevel.Unrestricted && reportType != TECAgingReportType.Matter) || reportType == TECAgingReportType.Client)
            {
                var ageReport = BTTEC.GetTECAgingReport(reportType, Dates.End, Context, null, null, null, criteria, null, 0, 0);
                tecCollection = ageReport.OfType<TECAgingReportItem>().ToList();
            }

            var columns = BTExcelColumns.GetTecAgingColumns(Context, reportType, m_UseDataConversion);
            var dataSet = ExcelDataSet.CreateDataSet(columns, tecCollection, ModelStrings.Tecs);

            SaveSheet(s, dataSet, columns.Select(x => x.Format).ToArray(), tmpPath, sheetName);
        }

        protected void PopulateF360ActEnregSheet(ExcelFileCreator s, InvoicedActivityViewType reportType,
            string sheetName, string tmpPath)
        {
            // The false flag here, and in the report call below, selects recorded activity. The
            // invoiced sheet passes true and is otherwise built the same way, apart from its
            // column set and DataSet name.
            var additionalCriteria = BTInvoicedActivity.BuildInvoicedActivityAdditionalCriteria(false, MatterIds, Dates, Context);
            // The activity filter is added only when ActivityIds holds at least one ID. A null or
            // empty list leaves activities unrestricted.
            if (ActivityIds != null && ActivityIds.Any())
            {
                additionalCriteria.Add(new Criterion(IndexedDataEntity.Activity, StandardAttributes.ID, ActivityIds, Criterion.Operators.In),
                    Criteria.LogicalOperartors.And);
            }

            var report = BTInvoicedActivity.GetInvoicedActivityReportList(reportType, false,
                Context, null, null, null, additionalCriteria, null, 0, 0);

            // Each report row is wrapped in a view model built with the same reportType and
            // Context, so the columns read view-model properties rather than raw rows.
            var reportItems =
                report.Select(x => new InvoicedActivityViewModel(x, reportType, Context)).ToList();

            var columns = BTExcelColumns.GetRecordedActivityColumns(Context, reportType, m_UseDataConversion);

            // Matter and activity classification columns are added only for the Code view. Other
            // views keep just the recorded-activity columns.
            if (reportType == InvoicedActivityViewType.Code)
            {
                AddMatterVMClassificationColumns(columns, Context);
                AddActivityVMClassificationColumns(columns, Context);
            }

            var dataSet = ExcelDataSet.CreateDataSet(columns, reportItems.ToList(), ModelStrings.RecordedActivityReportMenu);

            SaveSheet(s, dataSet, columns.Select(x => x.Format).ToArray(), tmpPath, sheetName);
        }

        protected void PopulateF360ActFactSheet(ExcelFileCreator s, InvoicedActivityViewType reportType,
            string sheetName, string tmpPath)
        {
            // Passing true selects invoiced activity, both in these criteria and in the report
            // call below.
            var additionalCriteria = BTInvoicedActivity.BuildInvoicedActivityAdditionalCriteria(true, MatterIds, Dates, Context);
            if (ActivityIds != null && ActivityIds.Any())
            {
                additionalCriteria.Add(new Criterion(IndexedDataEntity.Activity, StandardAttributes.ID, ActivityIds, Criterion.Operators.In),
                    Criteria.LogicalOperartors.And);
            }

            var report = BTInvoicedActivity.GetInvoicedActivityReportList(reportType, true,
                Context, null, null, null, additionalCriteria, null, 0, 0);

            var reportItems =
                report.Select( x =>  new InvoicedActivityViewModel(x, reportType, Context)).ToList();

            var columns = BTExcelColumns.GetInvoicedActivityColumns(Context, reportType, m_UseDataConversion);

            if (reportType == InvoicedActivityViewType.Code)
            {
                AddMatterVMClassificationColumns(columns, Context);
                AddActivityVMClassificationColumns(columns, Context);
            }

            var dataSet = ExcelDataSet.CreateDataSet(columns, reportItems.ToList(), ModelStrings.InvoicedActivityReportMenu);

            SaveSheet(s, dataSet, columns.Select(x => x.Format).ToArray(), tmpPath, sheetName);
        }


        //F360 All sheets
        protected void PopulateF360CARSheet(ExcelFileCreator s, AccountAgingReportType reportType,
            string sheetName, string tmpPath)
        {
            var supplierOnly = false;
            DateTime? ageDate = Dates.End;
            var matterCollection = new MatterCollection(Context);
            // When MatterIds is null, every ID returned by MatterCollection.GetIds(null, null,
            // true) is used in the In filter.
            var matterIds = MatterIds != null ? MatterIds.ToList() : matterCollection.GetIds(null, null, true);

            Criteria criteria = new Criteria();
            criteria.Add(
                new Criterion(IndexedDataEntity.Matter, StandardAttributes.ID, matterIds.ToArray(), Criterion.Operators.In),
                Criteria.LogicalOperartors.And);

            // Use database paging to avoid loading a huge list on the client and running out of memory.
            long itemCount = BTAccountAging.GetAccountAgingReportCount(supplierOnly, reportType, ageDate, Context, null, null, criteria);

            // The chunk count is itemCount / 999 + 1. For example, 2500 rows give 2 + 1 = 3
            // queries, at offsets 0, 999 and 1998. Exactly 1998 rows also give 3 queries, the last
            // one starting at offset 1998. Zero rows still run one query.
            const uint chunckSize = 999;
            var chunckCount = (int)(itemCount / chunckSize) + 1;

            var columns = BTExcelColumns.GetAccountAgingColumns(Context, reportType, supplierOnly, m_UseDataConversion);
            // The DataSet is created from an empty list so that its table and columns exist before
            // the paged rows are appended.
            var dataSet = ExcelDataSet.CreateDataSet(columns, new List<AccountAgingReportItem>(), ModelStrings.Ages);

            for (int ndx = 0; ndx < chunckCount; ndx++)
            {
                // Each page asks for chunckSize rows starting at ndx * chunckSize. Both values use
                // the same supplierOnly, reportType, ageDate and criteria as the count query, so
                // the pages cover the counted rows.
                var report = BTAccountAging.GetAccountAgingReport(supplierOnly, reportType, ageDate, Context, null, null, null, criteria, null, chunckSize, (uint)ndx * chunckSize);
                ExcelDataSet.AddRows(dataSet, columns, report.OfType<AccountAgingReportItem>().ToList(), ModelStrings.Ages);
            }

            SaveSheet(s, dataSet, columns.Select(x => x.Format).ToArray(), tmpPath, sheetName);
        }

        protected void PopulateF360CAPSheet(ExcelFileCreator s, AccountAgingReportType reportType,
            string sheetName, string tmpPath)
        {
            
            // Apart from supplierOnly being true, this sheet repeats the customer aging steps,
            // including the paging arithmetic and the matter fallback.
            var supplierOnly = true;
            DateTime? ageDate = Dates.End;
            var matterCollection = new MatterCollection(Context);
            var matterIds = MatterIds != null ? MatterIds.ToList() : matterCollection.GetIds(null, null, true);

            Criteria criteria = new Criteria();
            criteria.Add(
                new Criterion(IndexedDataEntity.Matter, StandardAttributes.ID, matterIds.ToArray(), Criterion.Operators.In),
                Criteria.LogicalOperartors.And);

            // Use database paging to avoid loading a huge list on the client and running out of memory.
            long itemCount = BTAccountAging.GetAccountAgingReportCount(supplierOnly, reportType, ageDate, Context, null, null, criteria);

            const uint chunckSize = 999;
            // The chunk count follows the same arithmetic as the customer sheet: itemCount / 999 +
            // 1.
            var chunckCount = (int)(itemCount / chunckSize) + 1;

            var columns = BTExcelColumns.GetAccountAgingColumns(Context, reportType, supplierOnly, m_UseDataConversion);
            var dataSet = ExcelDataSet.CreateDataSet(columns, new List<AccountAgingReportItem>(), ModelStrings.Ages);

            for (int ndx = 0; ndx < chunckCount; ndx++)
            {
                var report = BTAccountAging.GetAccountAgingReport(supplierOnly, reportType, ageDate, Context, null, null, null, criteria, null, chunckSize, (uint)ndx * chunckSize);
                ExcelDataSet.AddRows(dataSet, columns, report.OfType<AccountAgingReportItem>().ToList(), ModelStrings.Ages);
            }

            SaveSheet(s, dataSet, columns.Select(x => x.Format).ToArray(), tmpPath, sheetName);
        }

        protected void PopulateF360FinancialSummarySheet(ExcelFileCreator s, string sheetName,
            string tmpPath, bool supplierOnly)
        {
            // Page size and page number are both zero, and these values are passed unchanged to
            // SearchSubLedgerTransactions.
            const int pageSize = 0;
            const int pageNum = 0;

            // Transactions are sorted by date, newest first. ID descending breaks ties between
            // transactions with the same date.
            var sortCriteria = new SortDescriptor();
            sortCriteria.Add(IndexedDataEntity.SubLedgerTransaction,
                IndexedSubLedgerTransactionAttributes.Date, SortOrder.Descending);
            sortCriteria.Add(IndexedDataEntity.SubLedgerTransaction, StandardAttributes.ID,
                SortOrder.Descending);

            var fields = (string[])null;
            var criteria = new Criteria();
            // The sub-ledger criteria are built with matterIds set to null, so no matter filter is
            // applied here. The supplierOnly argument chooses the supplier or customer side.
            criteria.Add(
                BTSubLedgerTransaction.GetIndexedSubLedgerTransactionAdditionalCriteria(
                    Context,
                    matterIds: null,
                    supplierOnly: supplierOnly),
                Criteria.LogicalOperartors.And);

            // The date range filter is added after the sub-ledger criteria and combined with them
            // in the same Criteria.
            AddDateRangeCriteria(criteria, IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.Date);

            var filter = (FilterCollection)null;

            var slts = BTSubLedgerTransaction.SearchSubLedgerTransactions(
                Context, sortCriteria, fields, filter, criteria, null, (uint)pageSize, (uint)pageNum);

            var columns = BTExcelColumns.GetFinancialSummaryColumns(Context, supplierOnly, m_UseDataConversion);
            // An empty DataSet is created first, and all fetched transactions are then appended in
            // a single AddRows call, since this sheet is not paged.
            var dataSet = ExcelDataSet.CreateDataSet(columns, new List<IndexedSubLedgerTransaction>(),
                ModelStrings.Transactions);
            ExcelDataSet.AddRows(dataSet, columns, slts.OfType<IndexedSubLedgerTransaction>().ToList(), ModelStrings.Transactions);

            SaveSheet(s, dataSet, columns.Select(x => x.Format).ToArray(), tmpPath, sheetName);
        }
        #endregion
        #endregion
    }
}
