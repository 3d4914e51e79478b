using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Filter;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The time and outlays recorded (or, with IsInvoicedOnlyReport, only those invoiced), one row
    /// per entry or grouped by matter, employee, employee and matter, employee and code, or code
    /// as ReportType asks; the rows the user may not see (restricted matters, forbidden matter
    /// types, other offices, and the time of others below the full statistics level) are left out.
    /// </summary>
    public class InvoicedActivityReport : BaseReport<InvoicedActivityReportItem>
    {
        private InvoicedActivityViewType m_Type;
        private bool m_IsInvoicedOnlyReport;

        public InvoicedActivityReport(Context context, InvoicedActivityViewType type, bool isInvoicedOnly) : base(context)
        {
            m_Type = type;
            m_IsInvoicedOnlyReport = isInvoicedOnly;
        }

        public InvoicedActivityViewType ReportType
        {
            get { return m_Type; }
            set
            {
                if (m_Type != value)
                {
                    m_Type = value;
                    DataAccessInstance = null;
                }
            }
        }

        public bool IsInvoicedOnlyReport
        {
            get { return m_IsInvoicedOnlyReport; }
            set
            {
                if (m_IsInvoicedOnlyReport != value)
                {
                    m_IsInvoicedOnlyReport = value;
                    DataAccessInstance = null;
                }
            }
        }

        internal override DataAccessCollector GetDAInstance()
        {
            DAInvoicedActivityBaseReport dataAccessInstance;
            switch (m_Type)
            {
                case InvoicedActivityViewType.Matters:
                    dataAccessInstance = new DAInvoicedActivityMatterReport(Context.Storage, m_IsInvoicedOnlyReport);
                    break;
                case InvoicedActivityViewType.Employee:
                    dataAccessInstance = new DAInvoicedActivityEmployeeReport(Context.Storage, m_IsInvoicedOnlyReport);
                    break;
                case InvoicedActivityViewType.EmployeeMatter:
                    dataAccessInstance = new DAInvoicedActivityEmployeeMatterReport(Context.Storage, m_IsInvoicedOnlyReport);
                    break;
                case InvoicedActivityViewType.EmployeeCode:
                    dataAccessInstance = new DAInvoicedActivityEmployeeCodeReport(Context.Storage, m_IsInvoicedOnlyReport);
                    break;
                case InvoicedActivityViewType.Code:
                    dataAccessInstance = new DAInvoicedActivityCodeReport(Context.Storage, m_IsInvoicedOnlyReport);
                    break;
                case InvoicedActivityViewType.TecDetailed:
                    dataAccessInstance = new DAInvoicedActivityTecReport(Context.Storage);
                    break;
                default:
                    dataAccessInstance = new DAInvoicedActivityDetailReport(Context.Storage, m_IsInvoicedOnlyReport);
                    break;
            }
            dataAccessInstance.MatterRestrictionCriteria = GetStatsRestrictionCriteria(Context, dataAccessInstance);
            return dataAccessInstance;
        }

        protected override InvoicedActivityReportItem CreateInstance(JCAttributeCollection attributes)
        {
            return new InvoicedActivityReportItem(attributes, Context);
        }

        /// <summary>
        /// What the user may see of the statistics: the matters they have access to (restricted
        /// ones only when authorized), not of a forbidden matter type, of their offices, and,
        /// below the full statistics level, only the time of the actors the level allows.
        /// Null when nothing is restricted.
        /// </summary>
        internal static ICriteria GetStatsRestrictionCriteria(Context context, DAInvoicedActivityBaseReport dataAccess)
        {
            if (dataAccess == null)
                return null;

            ICriteria matters = Singleton<PermissionManager>.Instance.AppendAuthorizedMatterActor((ICriteria)null,
                dataAccess.Column(IndexedDataEntity.Matter, StandardAttributes.Id),
                dataAccess.Column(IndexedDataEntity.Matter, IndexedMatterAttributes.IsRestricted), context);

            ICriteria matterTypes = null;
            var notAllowedTypes = BTMatter.GetNotAllowedMatterType(context);
            if (notAllowedTypes.Any())
                matterTypes = new Criterion(IndexedDataEntity.Matter, IndexedMatterAttributes.MatterTypeRestrictionIds, notAllowedTypes.Select(x => x.Id).ToArray(), Criterion.Operators.NotOverlaps);

            Criteria offices = Singleton<PermissionManager>.Instance.GetBureauIdsRestriction(context, IndexedDataEntity.Matter, IndexedMatterAttributes.InfoBureauId);

            ICriteria time = null;
            RestrictionLevel level = context.GetCurrentRestrictionStats();
            if (level != RestrictionLevel.Full)
            {
                IEnumerable<int> actorIds = Singleton<PermissionManager>.Instance.GetActorIdsFromRestriction(level, context);
                if (actorIds != null)
                    time = new Criterion(EventEntity.ActivityTime, ActivityTimeAttributes.ActorId, actorIds.ToArray(), Criterion.Operators.In);
            }

            return BTCriteria.JoinCriteria(new ICriteria[] { matters, matterTypes, offices, time });
        }
    }
}
