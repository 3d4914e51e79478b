/*
 * Builds a work-in-progress aging list per matter and employee. FetchData sets up the subtitle and
 * the aging interval labels. It builds a filter from the optional extra criteria, the activity or
 * matter ids, and the TEC restriction for the employee-matter report type, then loads matching
 * rows in pages of 1000. Each page is a new TECAgingReport with its matters, their intervenors and
 * classifications, and its employees attached, and its rows are then copied into
 * RpTecEmployeeAgingItem objects. Dates must be set, because its End is used as the aging limit
 * date.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Linq;

using OBVATO.Core.DataObjects;
using OBVATO.Reporting.BusinessTools;
using OBVATO.Reporting.Resources;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DocGenerator.BusinessTools;
using OBVATO.Utilities.Logging;
using OBVATO.Utilities.Helpers;

using OBVATO.Core;
using OBVATO.Core.Filter;
using OBVATO.Core.Exceptions;
using OBVATO.Core.Types;
using OBVATO.Utilities.Enums;

namespace OBVATO.Reporting.Builder
{
	/// <summary>
	/// Summary description for TecAgingEmployeeReport.
	/// </summary>
	public class TecAgingEmployeeReport : BaseReport, IReportBuilder
	{
		#region --- Data member ---
		private Logger m_logger;
		#endregion

		#region --- Constructors ---
		public TecAgingEmployeeReport(Context context) : base(context) {
			Title = "Liste des travaux en cours";
			SubTitle = "";
		}

		public TecAgingEmployeeReport(Context context, DateRange range) : this(context) {
			Dates = range;
		}
		#endregion

		/// <summary>
		/// When non-empty, these activity ids filter the rows and MatterIds is then ignored.
		/// </summary>
		public int[] ActivityIds { get; set; }

		/// <summary>
		/// Optional extra criteria, added with And ahead of the id filter.
		/// </summary>
		public ICriteria TECAgingReportCriteria { get; set; }

		#region --- IReportBuilder Members ---
		public override int GetReportSystemId() {
			return Classes.ReportSystemIds.ARTecAgingEmployee;
		}

		/// <summary>
		/// Retrieve co-related view
		/// </summary>
		/// <returns></returns>
		public override int GetReportViewSystemId(int viewTypeId) {
			// Maps the view type to its detail view: EmployeeCode gives the recovery detail,
			// EmployeeMatter the in-progress detail, and any other type gives 0.
			var reportViewType = (TECAgingReportType)viewTypeId;

			int result = 0;
			switch (reportViewType) {
				case TECAgingReportType.EmployeeCode: result = (int)ReportViewSystemType.TEC_Matter_Activity_Employee_Recovery_Detail; break;
				case TECAgingReportType.EmployeeMatter: result = (int)ReportViewSystemType.TEC_Matter_Activity_Employee_In_Progress_Detail; break;
				default:
					result = 0;
					break;
			}

			return result;
		}

		public override ReportBuilderParams GetAvailableParams() {
			return base.GetAvailableParams() | ReportBuilderParams.DateEnd | ReportBuilderParams.MatterChoice;
		}

		public override object FetchData(IJCProgress progress = null, System.Threading.CancellationToken? cancellationToken = default) {
			var watch = LoggerHelper.GetWatch(Log, Logger.Level.Debug);

			var rpTec = new RpTecEmployeeAging();
			//key = matterId, value (key = EmployeeId)
			var employeeItems = new Dictionary<int, Dictionary<int, RpTecEmployeeAgingItem>>();
			var intervals = new List<string>();

			// The date text is used only when no subtitle was set earlier. The statistics
			// restriction text then goes on the line above, and Trim drops the line break when
			// either part is empty.
			if (string.IsNullOrEmpty(this.SubTitle)) SubTitle = GetDatesString();
			SubTitle = (BTRpData.GetStatsRestrictionsSubTitle(Context) + System.Environment.NewLine + SubTitle).Trim();

			var xIntervals = BTTEC.GetIntervals(Context);
			if (xIntervals != null) {
				foreach (var tuple in xIntervals) {
					// An interval whose upper bound Item2 is 0 gets the open-ended "more than"
					// label. Any other interval gets the from-to label with both bounds.
					string period = tuple.Item2 != 0 ? string.Format(JCReportingStrings.TxtAging_X_to_Y, tuple.Item1, tuple.Item2) : string.Format(JCReportingStrings.TxtAgingMore_X, tuple.Item1);
					intervals.Add(period);
				}
			}

			var report = new TECAgingReport(Context) {
				LimitDate = Dates.End,
				ReportType = TECAgingReportType.EmployeeMatter
			};

			// Activity ids take precedence over matter ids, so at most one of the two id filters
			// is added.
			var extraCriteria = new Criteria();
			if (TECAgingReportCriteria != null) {
				extraCriteria.Add(TECAgingReportCriteria, Criteria.LogicalOperartors.And);
			}

			if (this.ActivityIds != null && this.ActivityIds.Length > 0) {
				extraCriteria.Add(new Criterion(EventEntity.Activity, StandardAttributes.ID, this.ActivityIds.ToArray()), Criteria.LogicalOperartors.And);
			} else if (MatterIds != null && MatterIds.Length > 0) {
				extraCriteria.Add(new Criterion(MatterEntity.Matter, StandardAttributes.ID, MatterIds), Criteria.LogicalOperartors.And);
			}

			// This first report instance is used only for its report type here and for the total
			// row count below.
			var fullCriteria = BTCriteria.JoinCriteria(extraCriteria, BTTEC.GetTECRestriction(Context, report.ReportType));

			// Paginate receives the total count and a page size of 1000. Each call loads the rows
			// for its offset and limit into a new TECAgingReport, built with the same limit date
			// and type as the first one.
			var results = EnumerableHelper.Paginate(report.QueryCount(fullCriteria), (offset, limit) => {
				report = new TECAgingReport(Context) {
					LimitDate = Dates.End,
					ReportType = TECAgingReportType.EmployeeMatter
				};
				report.Load(fullCriteria, (int)offset, (int)limit);

				//load matters, intervenors and link classifications
				var matters = report.LoadMatters();
				// Classifications go on the intervenors before the intervenors go on the matters,
				// and the matters are attached to the report before its employees are loaded.
				var intervenors = matters.LoadRelatedIntervenors();
				var intervenorLinks = intervenors.LoadRelatedClassifications();
				intervenors.AssignClassifications(intervenorLinks);
				matters.AssignIntervenors(intervenors);

				report.AssignMatters(matters);

				report.AssignEmployees(report.LoadEmployees());

				return report;
			}, 1000);

			// Each source row becomes exactly one new item. Adding into the fresh item copies the
			// ten aging buckets and the total, and rows for the same matter and employee are not
			// merged.
			rpTec.AgingItems = results.Select(reportItem => {
				var processed = new RpTecEmployeeAgingItem(reportItem.MatterRef, reportItem.EmployeeRef);
				processed.Aging_0 += reportItem.Aging_0;
				processed.Aging_1 += reportItem.Aging_1;
				processed.Aging_2 += reportItem.Aging_2;
				processed.Aging_3 += reportItem.Aging_3;
				processed.Aging_4 += reportItem.Aging_4;
				processed.Aging_5 += reportItem.Aging_5;
				processed.Aging_6 += reportItem.Aging_6;
				processed.Aging_7 += reportItem.Aging_7;
				processed.Aging_8 += reportItem.Aging_8;
				processed.Aging_9 += reportItem.Aging_9;
				processed.AgingTotal += reportItem.AgingTotal;

				return processed;
			}).ToList();

			rpTec.Intervals = intervals;

			// Logs the elapsed time at debug level, using the watch started on entry.
			LoggerHelper.LogWatch(this.Log, watch, "TecAgingEmployeeReport.FetchData() : {0}", Logger.Level.Debug);
			return rpTec;
		}

		public override long GetCount() {
			return 0;
		}

		public override string DataName {
			get { return "Tec"; }
		}
		#endregion

		/// <summary>
		/// Get-or-create lookup. It finds the matter's employee dictionary by matter Id and creates
		/// it if absent, then does the same for the item under employeeId. Repeated calls for the
		/// same pair therefore return the same object.
		/// </summary>
		private RpTecEmployeeAgingItem GetEmployeeAging(Dictionary<int, Dictionary<int, RpTecEmployeeAgingItem>> agingItems, Matter m, int employeeId) {
			RpTecEmployeeAgingItem employeeItem = null;
			Dictionary<int, RpTecEmployeeAgingItem> employeeItems = null;

			if (!agingItems.TryGetValue(m.Id, out employeeItems)) {
				employeeItems = new Dictionary<int, RpTecEmployeeAgingItem>();
				agingItems[m.Id] = employeeItems;
			}

			if (!employeeItems.TryGetValue(employeeId, out employeeItem)) {
				employeeItem = new RpTecEmployeeAgingItem(m, employeeId);
				employeeItems[employeeId] = employeeItem;
			}

			return employeeItem;
		}

		/// <summary>
		/// The logger is created on first use, under the name "TecAgingReport".
		/// </summary>
		private Logger Log { get { if (m_logger == null) m_logger = Logger.GetLogger("TecAgingReport"); return m_logger; } }

	}
}
