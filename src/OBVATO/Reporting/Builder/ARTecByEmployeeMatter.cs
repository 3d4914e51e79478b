/*
 * Builds per-employee, per-matter data for this report. FetchData builds a Criteria from the date
 * range, the optional activity ids and the matter-based criteria, then loads a TECReport of
 * employee-matter rows and groups them by employee into nested matter lists with rolled-up totals.
 * A TECVentilationReport loaded with the same Criteria supplies the fee breakdown. The loads use
 * this.Context, which is the context returned by PermissionManager.GetUnrestrictedContext for the
 * caller; the caller's own context is kept in UserContext. Missing amounts count as zero at every
 * level.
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
using OBVATO.Reporting.Data;

namespace OBVATO.Reporting.Builder
{
    /// <summary>
    /// Report builder for Matter TEC
    /// </summary>
    public class ARTecByEmployeeMatter : BaseReport, IReportBuilder
    {
        /// <summary>
        /// initializes a new instance of ARTecByEmployeeMatter class
        /// </summary>
        /// <param name="context">user context</param>
        public ARTecByEmployeeMatter(Context context)
            : base(OBVATO.Utilities.Singleton<PermissionManager>.Instance.GetUnrestrictedContext(context))
        {
            this.Title = "Travaux en cours par employé et dossier";
            this.SubTitle = "";
            // The base class received the result of GetUnrestrictedContext, so this.Context is not
            // the caller's context; storing the original here keeps it reachable.
            this.UserContext = context;
        }

        /// <summary>
        /// Chains to the one-argument constructor so the title, subtitle and UserContext are set
        /// before Dates. FetchData needs Dates with an End value.
        /// </summary>
        public ARTecByEmployeeMatter(Context context, DateRange range)
            : this(context)
        {
            this.Dates = range;
        }

        /// <summary>
        /// Get the object template id used in the JCore.ReportTemplate table
        /// </summary>
        /// <returns>the object template id</returns>
        public override int GetReportSystemId()
        {
            return 270; // RpTecByEmployeeMatters.ObjectTemplateId;
        }

        public override int GetReportViewSystemId(int viewTypeId)
        {
            return 6;
        }

        /// <summary>
        /// Optional filter. When it is null or empty, no activity-id criterion is added; otherwise
        /// only activities whose id is in this array are loaded.
        /// </summary>
        public int[] ActivityIds { get; set; }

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
            RpTecByEmployeeMatters tec = new RpTecByEmployeeMatters();
            

            // This Criteria object is shared by the employee-matter load and the ventilation load,
            // so both describe the same set of activities.
            var TecCriteria = new Criteria();
            BTCriteria.AddDateRangeCriteria(TecCriteria, IndexedDataEntity.Activity, IndexedActivityAttributes.StartTime, this.Dates);

            if (this.ActivityIds != null && ActivityIds.Any())
            {
                TecCriteria.Add(new Criterion(IndexedDataEntity.Activity, StandardAttributes.ArrayId, this.ActivityIds, Criterion.Operators.InList));
            }
        
            // Dates.End is cast to DateTime here, so it must hold a value or the cast throws.
            TecCriteria.Add(OBVATO.Core.BusinessTools.BTActivity.GetTECIndexedActitiyAdditionalCriteria(this.MatterIds, (DateTime)this.Dates.End, this.Context));

            var reportTck = new TECReport(this.Context) { ReportType = TECReportType.EmployeeMatter };
            reportTck.Load(TecCriteria);

            // Rows are grouped by EmployeeId in order of first appearance. Each row in a group
            // becomes one matter entry, with no merging by MatterId.
            var emps = from employees in reportTck
                       group employees by employees.EmployeeId;
            tec.Employees = emps.Select(employees =>
            {
                // Employee id and name come from the group's first row, which always exists
                // because GroupBy yields no empty groups.
                var employee = employees.First();
                var emplMatters =employees.Select(matter => new OBVATO.Reporting.Data.RpTecByMatter()
                {
                    MatterId = matter.MatterId,
                    MatterDescription = matter.MatterDescription,
                    MatterNumber = matter.MatterNumber,
                    TotalTime = matter.RealTime.GetValueOrDefault(),
                    TotalFee = matter.Honoraires.GetValueOrDefault(),
                    TotalOutlay = matter.Debours.GetValueOrDefault(),
                    TotalAmount = matter.TotalTEC.GetValueOrDefault(),
                }).ToList();

                // Employee totals are sums over that employee's matter entries, after nulls were
                // already turned into 0; for example, matters with TotalFee 100 and 50 give 150.
                return new OBVATO.Reporting.Data.RpTecByEmployeeMatter()
                {
                    EmployeeId = employee.EmployeeId,
                    EmployeeName = employee.EmployeeName,
                    TotalTime = emplMatters.Sum(x => x.TotalTime),
                    TotalFee = emplMatters.Sum(x => x.TotalFee),
                    TotalOutlay = emplMatters.Sum(x => x.TotalOutlay),
                    TotalAmount = emplMatters.Sum(x => x.TotalAmount),
                    Matters = emplMatters
                };

            }).ToList();
            // Report totals sum the employee totals, so they equal the sum over every matter row,
            // and zero when nothing was loaded.
            tec.TotalTime = tec.Employees.Sum(x => x.TotalTime) ;
        tec.TotalFee = tec.Employees.Sum(x => x.TotalFee) ;
            tec.TotalOutlay = tec.Employees.Sum(x => x.TotalOutlay) ;
        tec.TotalAmount = tec.Employees.Sum(x => x.TotalAmount) ;


            var vent = new TECVentilationReport(this.Context);
            vent.Load(TecCriteria);
            // Same two-level grouping as the matter data, first by employee and then by fee. Fee
            // id, code and rate come from each fee group's first row, and Time is the group's
            // summed time with null counted as 0.
            tec.Ventilations = vent.GroupBy(x => x.EmployeeId, (employeeId, employees) =>
            {
                var employee = employees.First();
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

        /// <summary>
        /// Holds the context passed to the constructor, before the unrestricted context replaced it
        /// in the base class.
        /// </summary>
        public Context UserContext { get; set; }
    }
}
