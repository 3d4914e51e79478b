/*
 * Fills four worksheets of the GL and activity workbook: TEC activities, matter details, persons
 * linked to matters, and payment repartition. Each Populate method fetches rows through a
 * business-tools report call using UnrestrictedContext. It then describes columns as header, cell
 * format and value selector, and builds a dataset with ExcelDataSet.CreateDataSet. The dataset
 * goes to SaveSheet together with a format array drawn from the same columns, so the formats line
 * up with the columns by position. The methods share the MatterIds filter and m_UseDataConversion,
 * and none of them reads anything another one writes.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using OBVATO.Utilities.Extensions;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using System.Data;
using OBVATO.Core.Filter.Expression;
using OBVATO.MesuroMaitre.DataContracts;
using OBVATO.Business.Model;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Utilities.Logging;
using System.Diagnostics;
using OBVATO.Utilities.Excel;
using OBVATO.Classes;
using OBVATO.Utilities.Helpers;
using OBVATO.Core;

namespace OBVATO.Reporting.Builder
{
	public partial class GLAndActivityXltm : BaseXltmReport, IReportBuilder
	{
        /// <summary>
        /// Builds one criteria tree for the TEC sheet: the date range on activity start time, the
        /// matter filter, completed activities only, canceled ones excluded, and a
        /// billable/pricing-mode group. It then loads the detailed invoiced activity report with
        /// that tree.
        /// </summary>
        protected void PopulateTECSheet(ExcelFileCreator s, string sheetName, string tmpPath)
		{
			Criteria crit = new Criteria();
			
			AddDateRangeCriteria(crit, IndexedDataEntity.Activity, IndexedActivityAttributes.StartTime);
			AddMatterCriteria(crit, IndexedDataEntity.Activity, IndexedActivityAttributes.MatterId);

			crit.Add(new Criterion(EventEntity.Activity, ActivityAttributes.IsCompleted, true, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
			
			// When no default canceled classification exists, no state criterion is added and
			// canceled activities are not filtered out by state.
			var activityCanceledClassification = OBVATO.Core.BusinessTools.BTActivity.GetDefaultStatusClassification(UnrestrictedContext, ActivityStatusIds.Canceled);
			if (activityCanceledClassification != null)
				crit.Add(new Criterion(IndexedDataEntity.Activity, IndexedActivityAttributes.State, activityCanceledClassification.Id, Criterion.Operators.NotEqual), Criteria.LogicalOperartors.And);


			// The group reads (billable AND matter mode has the outlay flag) OR (not billable AND
			// matter mode has the fee flag). For example, a billable activity on a matter with
			// only the fee flag fails the first branch and also fails the second, whose
			// IsFacturable must be false.
			var compareExpression = new Criteria();

			var andExpresion = new Criteria();
			andExpresion.Add(new Criterion(EventEntity.Activity, ActivityDefinitionAttributes.IsFacturable, true, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
			// BitwiseEqual checks a flag in PricingMode rather than equality, so a matter whose mode
			// holds several flags still matches.
			andExpresion.Add(new Criterion(IndexedDataEntity.Matter, IndexedMatterAttributes.PricingMode, BTFinancial.PricingMode_IncludingOutlay, Criterion.Operators.BitwiseEqual), Criteria.LogicalOperartors.And);
			//Or 
			var orExpresion = new Criteria();
			// Non-billable activities are kept only on matters whose pricing mode carries the fee
			// flag.
			orExpresion.Add(new Criterion(EventEntity.Activity, ActivityDefinitionAttributes.IsFacturable, false, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
			orExpresion.Add(new Criterion(IndexedDataEntity.Matter, IndexedMatterAttributes.PricingMode, BTFinancial.PricingMode_IncludingFee, Criterion.Operators.BitwiseEqual), Criteria.LogicalOperartors.And);

			
 			compareExpression.Add(andExpresion, Criteria.LogicalOperartors.And);
			compareExpression.Add(orExpresion, Criteria.LogicalOperartors.Or);


			// Adding the group as one nested criteria keeps its Or inside the parentheses; adding
			// the two branches straight to crit would let the Or bypass the date, matter and state
			// filters.
			crit.Add(compareExpression, Criteria.LogicalOperartors.And);
			// The detailed view is requested, and all filtering comes from crit.
			Core.DataObjects.InvoicedActivityReport report = BTInvoicedActivity.GetInvoicedActivityReportList(InvoicedActivityViewType.Detailed, false, UnrestrictedContext, null, null, null, crit);



			var cols = new ExcelDataColumns<InvoicedActivityReportItem>(m_UseDataConversion);

			cols.AddColumn(ColumnStrings.Col_Id, CellFormatting.Normal, (item) => item.ActivityId.ToString());
			cols.AddColumn(ColumnStrings.Col_Date, CellFormatting.Date, (item) => item.OccurredOn.ToLocalTime());
			// TecDate and InvoiceDate are nullable, so activities without them yield null instead
			// of a converted date.
			cols.AddColumn(ColumnStrings.Col_TecDate, CellFormatting.Date, (item) => item.TecDate?.ToLocalTime());
			cols.AddColumn(ColumnStrings.Col_InvoiceDate, CellFormatting.Date, (item) => item.InvoiceDate?.ToLocalTime());
			cols.AddColumn(ColumnStrings.Col_InvoiceNumber, CellFormatting.Normal, (item) => item.InvoiceNumber);
			cols.AddColumn(ColumnStrings.Col_Client, CellFormatting.Normal, (item) => item.ClientName);
			cols.AddColumn(ColumnStrings.Col_MatterNumber, CellFormatting.Normal, (item) => item.MatterNumber);
			cols.AddColumn(ColumnStrings.Col_MatterDesc, CellFormatting.Normal, (item) => item.MatterDescription);
			cols.AddColumn(ColumnStrings.Col_ActivityCode, CellFormatting.Normal, (item) => item.DefinitionCode);
			cols.AddColumn(ColumnStrings.Col_Description, CellFormatting.Normal, (item) => item.Description);
			cols.AddColumn(ColumnStrings.Col_Employee, CellFormatting.Normal, (item) => item.EmployeeName);
			cols.AddColumn(ColumnStrings.Col_FeeCode, CellFormatting.Normal, (item) => item.FeeCode);
			cols.AddColumn(ColumnStrings.Col_FeeRate, CellFormatting.Amount, (item) => item.FeeRate);
			cols.AddColumn(ColumnStrings.Col_HourFact, CellFormatting.Amount, (item) => item.TimeBillable);
			cols.AddColumn(ColumnStrings.Col_HourFee, CellFormatting.Amount, (item) => item.FeeBillableHourly);
			cols.AddColumn(ColumnStrings.Col_FixedFee, CellFormatting.Amount, (item) => item.FeeBillableFixed);
			cols.AddColumn(ColumnStrings.Col_Outlay, CellFormatting.Amount, (item) => item.Outlay);
			// Both actor columns resolve ids to names through GetActorName, once per row and
			// column.
			cols.AddColumn(ColumnStrings.Col_ERC, CellFormatting.Normal, (item) => GetActorName(item.ERCActorId));
			cols.AddColumn(ColumnStrings.Col_ERD, CellFormatting.Normal, (item) => GetActorName(item.ERDActorId));

			// OfType keeps only InvoicedActivityReportItem entries from the report.
			var dataSet = ExcelDataSet.CreateDataSet(cols, report.OfType<InvoicedActivityReportItem>().ToList(), sheetName);
			SaveSheet(s, dataSet, cols.Select(x => x.Format).ToArray(), tmpPath, sheetName);
		}

		/// <summary>
		/// Loads detailed matter rows in blocks, logs the time for each block and the total, then
		/// times dataset creation and the Excel export separately.
		/// </summary>
		protected void PopulateMatterSheet(ExcelFileCreator s, string sheetName, string tmpPath)
		{
			var mc = new MatterCollection(UnrestrictedContext);

			// A null MatterIds means no matter filter was set, so the ids come from the
			// collection's own GetIds.
			var matterIds = MatterIds != null ? MatterIds.ToList() : mc.GetIds(null, null);

			var list = new List<BTMatterDetailedReportItem>();

			var fullWatch = LoggerHelper.GetWatch(Log);

			// Each block makes its own report call with a fresh JCProgress and no cancellation,
			// and its results are appended to list in block order.
			foreach (var matterPart in matterIds.Partition(1000))
			{
				var rowWatch = LoggerHelper.GetWatch(Log);
				list.AddRange(
					BTMatterReportGenerator.GetJCMatterDetailedReport(UnrestrictedContext, matterPart.ToArray(), new OBVATO.Core.Types.JCProgress(), System.Threading.CancellationToken.None)
				);
				LoggerHelper.LogWatch(Log, rowWatch, "Traitement d'un bloc de 1000 dossier : {0}");
			}

			// The total log line uses matterIds.Count, which covers every block.
			LoggerHelper.LogWatch(Log, fullWatch, "Total pour les " + matterIds.Count + " dossiers : {0}");

			// The column definitions are built with Context, while the rows above were read with
			// UnrestrictedContext.
			var cols = BTExcelColumns.GetMatterDetailColumns(Context, m_UseDataConversion);


			var datasetCreateWatch = LoggerHelper.GetWatch(Log);
			var dataSet = ExcelDataSet.CreateDataSet(cols, list.OfType<BTMatterDetailedReportItem>().ToList(), sheetName);

			LoggerHelper.LogWatch(Log, datasetCreateWatch, "Création du Dataset : {0}");

			var saveWatch = LoggerHelper.GetWatch(Log);
			SaveSheet(s, dataSet, cols.Select(x => x.Format).ToArray(), tmpPath, sheetName);
			LoggerHelper.LogWatch(Log, saveWatch, "Export Excel : {0}");
		}

		/// <summary>
		/// Chains two lookups: the selected matters give the linked actor ids, and those actor ids
		/// feed a paginated detailed actor report that becomes the sheet.
		/// </summary>
		protected void PopulatePersonsSheet(ExcelFileCreator s, string sheetName, string tmpPath)
		{
			var mc = new MatterCollection(UnrestrictedContext);

			// The same fallback as the matter sheet applies: a null MatterIds selects the ids
			// returned by the collection.
			var matterIds = MatterIds != null ? MatterIds.ToList() : mc.GetIds(null, null);

			var r = new ActorMatterReport(UnrestrictedContext);

			var toFilter = new Criteria();

			toFilter.Add(new Criterion(null, ActorMatterReportAttributes.MatterId, matterIds.ToArray(), Criterion.Operators.In));
			// Gets the actor ids linked to the matter ids, drawn from ActorId. The filter
			// takes the whole matter id array in one criterion.
			var actorIds = r.GetIds(null, ActorMatterReportAttributes.ActorId, null, toFilter, true);

			// count is the number of actor ids and bounds the pagination below.
			var count = actorIds.Count;

			// Paginate receives the total, a page loader and a page size of 1000. For offset 1000
			// and limit 1000, the loader takes actor ids 1000 through 1999.
			var list = EnumerableHelper.Paginate(
				count,
				(offset, limit) =>
				{
					// offset and limit are cast to int for Skip and Take, and each page enumerates
					// actorIds from the start.
					var ids = actorIds.Skip((int)offset).Take((int)limit).ToArray();
					var rpt = BTActorReportGenerator.GetJCActorDetailedReport(UnrestrictedContext, ids, new OBVATO.Core.Types.JCProgress(), System.Threading.CancellationToken.None);

					return rpt;
				},
				1000
			);

			// The persons columns come from BTExcelColumns, so this method defines no column
			// layout of its own.
			var cols = BTExcelColumns.GetPersonsDetailColumns(UnrestrictedContext, m_UseDataConversion);


			var dataSet = ExcelDataSet.CreateDataSet(cols, list.OfType<BTActorDetailedReportItem>().ToList(), sheetName);

			SaveSheet(s, dataSet, cols.Select(x => x.Format).ToArray(), tmpPath, sheetName);
		}


		/// <summary>
		/// Fills the payment repartition sheet from ARPaymentStatsReport, which is given this
		/// report's Dates and MatterIds.
		/// </summary>
		protected void PopulateRepartitionSheet(ExcelFileCreator s, string sheetName, string tmpPath)
		{
			var r = new ARPaymentStatsReport(UnrestrictedContext)
			{
				Dates = Dates,
				MatterIds = MatterIds,
			};

			// The fetched data is read as a List<RpARPaymentStats> through an as cast.
			var list = r.FetchData() as List<RpARPaymentStats>;

			var excelCols = new ExcelDataColumns<RpARPaymentStats>(m_UseDataConversion);


			// Matter is dereferenced without a null check, so every row needs one.
			excelCols.AddColumn(ColumnStrings.Col_MatterNumber, CellFormatting.Normal, (o) => o.Matter.Number);
			// The ERC and ERD headers show the opener and responsible names here, not ids resolved
			// through GetActorName.
			excelCols.AddColumn(ColumnStrings.Col_ERC, CellFormatting.Normal, (o) => o.OpenedByName);
			excelCols.AddColumn(ColumnStrings.Col_ERD, CellFormatting.Normal, (o) => o.ResponsibleName);
			excelCols.AddColumn(ColumnStrings.Col_InvoiceNumber, CellFormatting.Normal, (o) => o.InvoiceNumber);
			excelCols.AddColumn(ColumnStrings.Col_InvoiceDate, CellFormatting.Date, (o) => o.InvoiceDate?.ToLocalTime());
			excelCols.AddColumn(ColumnStrings.Col_MntInvoice, CellFormatting.Amount, (o) => o.InvoiceAmount);
			excelCols.AddColumn(ColumnStrings.Col_PaiementDate, CellFormatting.Date, (o) => o.PaidDate?.ToLocalTime());
			excelCols.AddColumn(ColumnStrings.Col_MntPaid, CellFormatting.Amount, (o) => o.PaidAmount);
			excelCols.AddColumn(ColumnStrings.Col_Employee, CellFormatting.Normal, (o) => o.SplitEmployeFirstAndLastName);
			// The distribution percentage uses Amount formatting like the money columns.
			excelCols.AddColumn(ColumnStrings.Col_Percent, CellFormatting.Amount, (o) => o.Distribution);
			excelCols.AddColumn(ColumnStrings.Col_Taxes, CellFormatting.Amount, (o) => o.Taxes);
			excelCols.AddColumn(ColumnStrings.Col_Outlay, CellFormatting.Amount, (o) => o.Disbursement);
			excelCols.AddColumn(ColumnStrings.Col_Fee, CellFormatting.Amount, (o) => o.Fee);
			excelCols.AddColumn(ColumnStrings.Col_Interest, CellFormatting.Amount, (o) => o.Interest);
			excelCols.AddColumn(ColumnStrings.Col_Unapplied, CellFormatting.Amount, (o) => o.Unapplied);

			// The list is passed as it is, without the OfType step the other sheets use.
			var dataSet = ExcelDataSet.CreateDataSet(excelCols, list, sheetName);

			SaveSheet(s, dataSet, excelCols.Select(x => x.Format).ToArray(), tmpPath, sheetName);
		}


	}
}
