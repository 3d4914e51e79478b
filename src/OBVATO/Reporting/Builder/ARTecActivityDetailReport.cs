/*
 * Produces a detailed activity report built on the recorded financial activity report, returning
 * only recorded activity rows per matter. It narrows the inherited preset query with optional
 * activity IDs and with extra criteria built from the matters and the end of the date range. It
 * also maps each view type to a date-detail report view and puts the statistics restrictions text
 * in front of a preset subtitle. FetchData runs the inherited fetch and keeps only the
 * RpMatterRecordedActivity rows, the type CreateData produces.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Reporting.BusinessTools;
using OBVATO.Utilities.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace OBVATO.Reporting.Builder
{
    public class ARTecActivityDetailReport : ARRecordedFinancialActivityReport
    {
        public ARTecActivityDetailReport(Context context) : base(context)
        {
            // Selects the detailed view type at construction.
            ViewType = InvoicedActivityViewType.TecDetailed;
        }

        public override int GetReportSystemId()
        {
            return OBVATO.Classes.ReportSystemIds.ARTecDetail;
        }

        /// <summary>
        /// Maps the given view type to a report view: Matter, Client and ERC go to the uninvoiced
        /// view, ERD to the invoiced view, Employee to the posted view and EmployeeMatter to the
        /// unposted view; any other value returns 0.
        /// </summary>
        public override int GetReportViewSystemId(int viewTypeId)
        {
            TECAgingReportType vtype  = (TECAgingReportType)viewTypeId;
            int result = 0;
            switch (vtype)
            {
                case TECAgingReportType.Matter:
                case TECAgingReportType.Client:
                case TECAgingReportType.ERC:
                    result = (int)ReportViewSystemType.UnInvoicedOnlyDateDetailView;
                    break;
                case TECAgingReportType.ERD:
                    result = (int)ReportViewSystemType.InvoicedOnlyDateDetailView;
                    break;
                case TECAgingReportType.Employee:
                    result = (int)ReportViewSystemType.PostedOnlyDateDetailView;
                    break;
                case TECAgingReportType.EmployeeMatter:
                    result = (int)ReportViewSystemType.UnPostedOnlyDateDetailView;
                    break;
                default:
                    result = 0;
                    break;
            }
            return result;
        }

        public override Core.DocGenerator.BusinessTools.ReportBuilderParams GetAvailableParams()
        {
            return base.GetAvailableParams();
        }

        /// <summary>
        /// An empty subtitle gets the base default; a preset one is kept and placed after the
        /// statistics restrictions text on its own line, and the combined string is trimmed.
        /// </summary>
        protected override void InitSubTitle()
        {
            if (string.IsNullOrEmpty(SubTitle))
            {
                base.InitSubTitle();
            }
            else
            {
                SubTitle = (BTRpData.GetStatsRestrictionsSubTitle(Context) + Environment.NewLine + SubTitle).Trim();
            }
        }

        public override object FetchData(Core.Types.IJCProgress progress = null, CancellationToken? cancellationToken = null)
        {
            RpMatterActivies mActivities = new RpMatterActivies();
            // The base result is read as a list of RpInvoicedActivity, and only its
            // RpMatterRecordedActivity entries are kept.
            mActivities.Activities = (base.FetchData(progress, null) as List<RpInvoicedActivity>).OfType<RpMatterRecordedActivity>().ToList();
            return mActivities;
        }

        /// <summary>
        /// All parts are joined with AND: the base preset criteria, the activity ID list when
        /// non-empty, and the BTActivity additional criteria built from MatterIds and the end of
        /// Dates. Dates must therefore be set before this runs.
        /// </summary>
        protected override Core.Filter.ICriteria GetPresetCriteria()
        {
            Criteria crit = new Criteria();
            crit.Add(base.GetPresetCriteria(),Core.Filter.Criteria.LogicalOperartors.And);

            if (ObjectIds != null && ObjectIds.Any())
            {
                crit.Add(new Core.Filter.Criterion(Core.DataObjects.IndexedDataEntity.Activity, Core.DataObjects.StandardAttributes.Id, ObjectIds, Core.Filter.Criterion.Operators.In), Core.Filter.Criteria.LogicalOperartors.And);
            }

            crit.Add( Core.BusinessTools.BTActivity.GetTECIndexedActitiyAdditionalCriteria(MatterIds, Dates.End, Context, false, false), Core.Filter.Criteria.LogicalOperartors.And);
            return crit;
        }

        /// <summary>
        /// Each activity becomes an RpMatterRecordedActivity, the type FetchData filters for.
        /// </summary>
        protected override RpInvoicedActivity CreateData(InvoicedActivityReportItem activity)
        {
            return new RpMatterRecordedActivity(activity);
        }

        /// <summary>
        /// Uses the base activity collection unchanged.
        /// </summary>
        protected override IndexedActivityCollection GetActivities()
        {
            return base.GetActivities();
        }

    }
}
