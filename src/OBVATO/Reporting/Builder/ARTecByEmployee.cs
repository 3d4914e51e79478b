/*
 * Builds the per-employee data for this report. It assembles one Criteria from the date range, the
 * optional activity ids and the matter-based criteria, then loads a TECReport of employee rows and
 * a TECVentilationReport with that same Criteria, and packs both into an RpTecByEmployees.
 * Nullable amounts count as zero throughout, and the grand totals are sums over the employee rows.
 * FetchData also rewrites SubTitle before returning the data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Types;
using OBVATO.Reporting.BusinessTools;
using OBVATO.Utilities.Helpers;
using OBVATO.Core.DocGenerator.BusinessTools;
using System.Threading;

namespace OBVATO.Reporting.Builder
{
    /// <summary>
    /// Report builder for work in progress by employee
    /// </summary>
    public class ARTecByEmployee : BaseReport, IReportBuilder
    {
        /// <summary>
        /// initializes a new instance of ARTecByEmployee class
        /// </summary>
        /// <param name="context">user context</param>
        public ARTecByEmployee(Context context)
            : base(context)
        {
            this.Title = "Travaux en cours par employé";
            this.SubTitle = "";
        }

        /// <summary>
        /// Chains to the one-argument constructor so Title and SubTitle are set before Dates.
        /// FetchData needs Dates with an End value, because the criteria step casts it to DateTime.
        /// </summary>
        public ARTecByEmployee(Context context, DateRange range)
            : this(context)
        {
            this.Dates = range;
        }


        /// <summary>
        /// Optional filter. When it is null or empty, no activity-id criterion is added; otherwise
        /// only activities whose id is in this array are loaded.
        /// </summary>
        public int[] ActivityIds { get; set; }

        /// <summary>
        /// Get the object template id used in the JCore.ReportTemplate table
        /// </summary>
        /// <returns>the object template id</returns>
        public override int GetReportSystemId()
        {
            return 269; // RpTecByEmployees.ObjectTemplateId;
        }

        public override int GetReportViewSystemId(int viewTypeId)
        {
            return 4;
        }

        /// <summary>
        /// Get available report builder parameters
        /// </summary>
        public override ReportBuilderParams GetAvailableParams()
        {
            return base.GetAvailableParams();
        }

        /// <summary>
        /// Create data
        /// </summary>
        /// <returns>report data</returns>
        public override object FetchData(IJCProgress progress = null, CancellationToken? cancellationToken = null)
        {
            // The date-range text is prepended only while SubTitle is empty, which is the state
            // left by the constructor. With dates text "D", SubTitle becomes "D" followed by a
            // newline.
            if (string.IsNullOrEmpty(this.SubTitle))
            {
                string datesSubTitle = this.GetDatesString();
                if (!string.IsNullOrEmpty(datesSubTitle))
                    this.SubTitle = datesSubTitle + Environment.NewLine + this.SubTitle;
            }
            // Prefixes the stats restrictions and trims the result. With restrictions "R" and
            // dates "D" this gives "R\nD"; with empty restrictions it gives just "D".
            this.SubTitle = (BTRpData.GetStatsRestrictionsSubTitle(this.Context) + Environment.NewLine + this.SubTitle).Trim();

            var tec = new Data.RpTecByEmployees();

            var TecCriteria = new Criteria();
            // This one Criteria object is reused by both loads below, so the employee totals and
            // the ventilations cover exactly the same activities.
            BTCriteria.AddDateRangeCriteria(TecCriteria, IndexedDataEntity.Activity, IndexedActivityAttributes.StartTime, this.Dates);

            if (this.ActivityIds != null && ActivityIds.Any())
            {
                TecCriteria.Add(new Criterion(IndexedDataEntity.Activity, StandardAttributes.ArrayId, this.ActivityIds, Criterion.Operators.InList));
            }

            // Dates.End is cast to DateTime here, so it must hold a value or the cast throws.
            TecCriteria.Add(OBVATO.Core.BusinessTools.BTActivity.GetTECIndexedActitiyAdditionalCriteria(this.MatterIds, (DateTime)this.Dates.End, this.Context));

            var reportTck = new TECReport(this.Context) { ReportType = TECReportType.Employee };
            reportTck.Load(TecCriteria);
            // One RpTecByEmployee per row of the employee report; null times and amounts become 0
            // through GetValueOrDefault.
            tec.Employees = reportTck.Select(employee => new OBVATO.Reporting.Data.RpTecByEmployee()
            {
                EmployeeId = employee.EmployeeId,
                EmployeeName = employee.EmployeeName,
                TotalTime = employee.RealTime.GetValueOrDefault(),
                TotalFee = employee.Honoraires.GetValueOrDefault(),
                TotalOutlay = employee.Debours.GetValueOrDefault(),
                TotalAmount = employee.TotalTEC.GetValueOrDefault(),

                ClientCount = employee.ClientCount,
                MatterCount = employee.MatterCount
            }).ToList();
            // Grand totals are plain sums of the employee rows, so an empty result gives totals of
            // zero.
            tec.TotalTime = tec.Employees.Sum(x => x.TotalTime);
            tec.TotalFee = tec.Employees.Sum(x => x.TotalFee);
            tec.TotalOutlay = tec.Employees.Sum(x => x.TotalOutlay);
            tec.TotalAmount = tec.Employees.Sum(x => x.TotalAmount);

            var vent = new TECVentilationReport(this.Context);
            vent.Load(TecCriteria);
            // Groups ventilation rows by employee, then by fee within each employee. Id, code and
            // rate come from the first row of each fee group, while Time is summed with null as 0;
            // for example, times 1.5, null and 2 give 3.5.
            tec.Ventilations = vent.GroupBy(x => x.EmployeeId, (employeeId, employees) =>
            {
                var employee  = employees.First();
                return new OBVATO.Reporting.Data.RpTecVentilationEmployee()
                {
                    EmployeeId = employee.EmployeeId,
                    EmployeeName = employee.EmployeeName,
                    EmployeeVentilations = employees.GroupBy(x => x.FeeId, (key, ventilations) =>
                    {
                        var ventilation = ventilations.First();
                        return new OBVATO.Reporting.Data.RpTecVentilation()
                        {
                            FeeId = ventilation.FeeId,
                            FeeCode = ventilation.FeeCode,
                            FeeRate = ventilation.FeeRate.GetValueOrDefault(),
                            Time = ventilations.Sum(x => x.Time.GetValueOrDefault())
                        };
                    }).ToList()
                };
            }).ToList();

            return tec;
        }


        /// <summary>
        /// Count records for this report according to params
        /// </summary>
        /// <returns>number of records</returns>
        public override long GetCount()
        {
            return 0;
        }

        public override string DataName { get { return "Tec"; } }
    }
}
