/*
 * Three classes load TEC figures through data-access objects: TECSummaryAggregate reads fee and
 * outlay totals, while TECAgingAggregate and TECAgingReport read aging amounts either as one set
 * of totals or as one item per row. Each GetDAInstance looks up the canceled activity status and
 * passes its id (0 if none is found) to the data-access object it builds, and the aging classes
 * also pass the limit date, interval set and restriction criteria. In the aging classes, changing
 * ReportType or LimitDate clears DataAccessInstance so that the next load rebuilds it with the new
 * settings. After the report is loaded, LoadMatters or LoadEmployees fetch the referenced records
 * in one query, and AssignMatters or AssignEmployees attach them to the items.
 */
using System;
using System.Linq;

using OBVATO.Core.DataAccess;
using OBVATO.Core.Filter;
using OBVATO.Core.BusinessTools;
using OBVATO.Classes;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.DataObjects
{
    public class TECSummaryAggregate : AggregateObject
    {
        public TECSummaryAggregate(Context context) : base(context)
        {
        }

        /// <summary>
        /// Each total reads its value from the Attributes collection and converts it with
        /// CastTo&lt;decimal&gt;.
        /// </summary>
        public decimal OutlayLegal => this.Attributes[TECSummaryAggregateAttributes.OutlayLegal].CastTo<decimal>();

        public decimal OutlayNonLegal => this.Attributes[TECSummaryAggregateAttributes.OutlayNonLegal].CastTo<decimal>();

        public decimal FeeLegal => this.Attributes[TECSummaryAggregateAttributes.FeeLegal].CastTo<decimal>();

        public decimal FeeNonLegal => this.Attributes[TECSummaryAggregateAttributes.FeeNonLegal].CastTo<decimal>();

        public decimal Total => this.Attributes[TECSummaryAggregateAttributes.Total].CastTo<decimal>();

        /// <summary>
        /// Read only when GetDAInstance runs and passed on as AtDate, so it must be set before the
        /// data-access object is built.
        /// </summary>
        public DateTime? TECSummaryDate { get; set; }

        protected override DataAccessAggregation GetDAInstance()
        {
            // The canceled state is found by its system id within the activity status
            // classification, not by a stored row id.
            var canceledActivityState = BTClassification.GetClassificationItemBySystemId(ActivityStatusIds.Canceled, ClassificationSystemIds.ActivityStatus, this.Context);
            // If no classification item is found, 0 is passed as the id.
            var canceledActivityStateId = canceledActivityState?.Id ?? 0;
            return new DATECSummaryAggregate(this.Context.Storage) { CanceledActivityStateId = canceledActivityStateId, AtDate = this.TECSummaryDate };
        }
    }

    public class TECAgingAggregate : AggregateObject
    {        
        /// <summary>
        /// Backing fields for ReportType and LimitDate; their setters keep them in step with the
        /// cached data-access object.
        /// </summary>
        private TECAgingReportType m_Type;
        private DateTime? m_LimitDate;

        public TECAgingAggregate(Context context) : base(context)
        {
        }

        public TECAgingReportType ReportType
        {
            get { return m_Type; }

            set
            {
                // The cache is cleared only on a real change, so assigning the current value again
                // keeps the existing data-access instance.
                if (m_Type != value)
                {
                    m_Type = value;
                    this.DataAccessInstance = null;
                }
            }
        }

        public DateTime? LimitDate
        {
            get { return m_LimitDate; }

            set
            {
                if (m_LimitDate != value)
                {
                    m_LimitDate = value;
                    this.DataAccessInstance = null;
                }
            }
        }

        /// <summary>
        /// Aging_0 to Aging_9 hold one amount per interval from BTTEC.GetIntervals, read from the
        /// attributes of the same name.
        /// </summary>
        public decimal Aging_0 => this.Attributes[TECAgingAggregateAttributes.Aging_0].CastTo<decimal>();

        public decimal Aging_1 => this.Attributes[TECAgingAggregateAttributes.Aging_1].CastTo<decimal>();

        public decimal Aging_2 => this.Attributes[TECAgingAggregateAttributes.Aging_2].CastTo<decimal>();

        public decimal Aging_3 => this.Attributes[TECAgingAggregateAttributes.Aging_3].CastTo<decimal>();

        public decimal Aging_4 => this.Attributes[TECAgingAggregateAttributes.Aging_4].CastTo<decimal>();

        public decimal Aging_5 => this.Attributes[TECAgingAggregateAttributes.Aging_5].CastTo<decimal>();

        public decimal Aging_6 => this.Attributes[TECAgingAggregateAttributes.Aging_6].CastTo<decimal>();

        public decimal Aging_7 => this.Attributes[TECAgingAggregateAttributes.Aging_7].CastTo<decimal>();

        public decimal Aging_8 => this.Attributes[TECAgingAggregateAttributes.Aging_8].CastTo<decimal>();

        public decimal Aging_9 => this.Attributes[TECAgingAggregateAttributes.Aging_9].CastTo<decimal>();

        public decimal AgingTotal => this.Attributes[TECAgingAggregateAttributes.AgingTotal].CastTo<decimal>();

        public decimal FeeTotal => this.Attributes[TECAgingAggregateAttributes.FeeTotal].CastTo<decimal>();

        public decimal OutlayTotal => this.Attributes[TECAgingAggregateAttributes.OutlayTotal].CastTo<decimal>();

        /// <summary>
        /// Gives the same values as the Aging_n properties, but lets a caller pick the bucket by
        /// enum value, for example when looping over buckets.
        /// </summary>
        public decimal GetAgingByAttribute(TECAgingAggregateAttributes attribute) => this.Attributes[attribute].CastTo<decimal>();

        protected override DataAccessAggregation GetDAInstance()
        {
            var canceledActivityState = BTClassification.GetClassificationItemBySystemId(ActivityStatusIds.Canceled, ClassificationSystemIds.ActivityStatus, this.Context);
            DATECAgingBaseAggregate dataAccessInstance = null;
            // Each report type maps to its own aggregate class. Any value not listed falls to the
            // default branch, and only that class gets the culture's two-letter language name,
            // e.g. "en" for an English culture.
            switch (m_Type)
            {
                case TECAgingReportType.Client:
                    dataAccessInstance = new DATECAgingByClientAggregate(this.Context.Storage);
                    break;
                case TECAgingReportType.ERC:
                    dataAccessInstance = new DATECAgingByERCAggregate(this.Context.Storage);
                    break;
                case TECAgingReportType.ERD:
                    dataAccessInstance = new DATECAgingByERDAggregate(this.Context.Storage);
                    break;
                case TECAgingReportType.Employee:
                    dataAccessInstance = new DATECAgingByEmployeeAggregate(this.Context.Storage);
                    break;
                case TECAgingReportType.EmployeeCode:
                    dataAccessInstance = new DATECAgingByEmployeeCodeAggregate(this.Context.Storage);
                    break;
                case TECAgingReportType.EmployeeMatter:
                    dataAccessInstance = new DATECAgingByEmployeeMatterAggregate(this.Context.Storage);
                    break;
                default:
                    dataAccessInstance = new DATECAgingByMatterAggregate(this.Context.Storage) { Language = this.Context.Culture.TwoLetterISOLanguageName};
                    break;
            }
            // These settings are applied after the switch so that every branch gets the same limit
            // date, canceled state id, intervals and restriction.
            dataAccessInstance.LimitDate = this.LimitDate;
            dataAccessInstance.CanceledActivityStateId = canceledActivityState?.Id ?? 0;
            dataAccessInstance.Intervals = BTTEC.GetIntervals(this.Context);
            // The restriction is chosen from the report type itself, while the report class below
            // passes its data-access instance instead.
            dataAccessInstance.RestrictionCriteria = BTTEC.GetTECRestriction(this.Context, m_Type);
            return dataAccessInstance;
        }
    }

    public class TECAgingReport : BaseReport<TECAgingReportItem>
    {
        public const string c_ClientActorAlias = "client_actor";
        public const string c_ERCActorAlias = "erc_actor";
        public const string c_ERDActorAlias = "erd_actor";
        public const string c_ERCEmployeeAlias = "erce";
        public const string c_ERDEmployeeAlias = "erde";
        public const string c_ERCInfobureauAlias = "erdi";
        public const string c_ERDInfobureauAlias = "erdi";
        private TECAgingReportType m_Type;
        private DateTime? m_LimitDate;
        
        public TECAgingReport(Context context) : base(context)
        {
        }

        /// <summary>
        /// Collects the distinct MatterId of all items and loads those matters with a single In
        /// criterion. For items with MatterId 5, 5 and 7, the query uses { 5, 7 }.
        /// </summary>
        public MatterCollection LoadMatters(Enum[] attributes = null)
        {
            var result = new MatterCollection(this.Context);
            // An empty report returns an empty collection without querying storage.
            if (this.Count > 0)
            {
                var matterIds = this.Select(x => x.MatterId).Distinct().ToArray();
                if (matterIds.Length > 0)
                {
                    var criteria = new Criterion(MatterEntity.Matter, StandardAttributes.Id, matterIds, Criterion.Operators.In);
                    // With no attributes given, full matters are loaded; otherwise only the listed
                    // attributes are queried.
                    if (attributes == null)
                        result.Load(criteria);
                    else
                        result.Query(attributes, criteria);
                }
            }
            return result;
        }

        /// <summary>
        /// Builds a dictionary keyed by Id and sets MatterRef on each item whose MatterId matches.
        /// Items without a match keep their current MatterRef.
        /// </summary>
        public void AssignMatters(System.Collections.Generic.IEnumerable<Matter> matters)
        {
            // An empty sequence leaves all items unchanged. ToDictionary throws if two matters
            // share an Id.
            if (matters.Any())
            {
                var matterDictionary = matters.ToDictionary(x => x.Id);
                foreach (TECAgingReportItem item in this)
                {
                    Matter matter;
                    if (matterDictionary.TryGetValue(item.MatterId, out matter))
                        item.MatterRef = matter;
                }
            }
        }

        /// <summary>
        /// Works like LoadMatters, but uses each item's EmployeeId and the Actor entity. It queries
        /// only when the report has items.
        /// </summary>
        public ActorCollection LoadEmployees(Enum[] attributes = null)
        {
            var result = new ActorCollection(this.Context);
            if (this.Count > 0)
            {
                var employeeIds = this.Select(x => x.EmployeeId).Distinct().ToArray();
                if (employeeIds.Length > 0)
                {
                    var criteria = new Criterion(BusinessEntity.Actor, StandardAttributes.Id, employeeIds, Criterion.Operators.In);
                    if (attributes == null)
                        result.Load(criteria);
                    else
                        result.Query(attributes, criteria);
                }
            }
            return result;
        }

        /// <summary>
        /// Works like AssignMatters, setting EmployeeRef from a dictionary keyed by Id. Duplicate
        /// actor ids make ToDictionary throw.
        /// </summary>
        public void AssignEmployees(System.Collections.Generic.IEnumerable<Actor> employees)
        {
            if (employees.Any())
            {
                var employeeDictionary = employees.ToDictionary(x => x.Id);
                foreach (TECAgingReportItem item in this)
                {
                    Actor employee;
                    if (employeeDictionary.TryGetValue(item.EmployeeId, out employee))
                        item.EmployeeRef = employee;
                }
            }
        }

        public TECAgingReportType ReportType
        {
            get { return m_Type; }

            set
            {
                // As in the aggregate class, only a real change drops the cached data-access
                // instance, which forces a rebuild on the next load.
                if (m_Type != value)
                {
                    m_Type = value;
                    this.DataAccessInstance = null;
                }
            }
        }

        public DateTime? LimitDate
        {
            get { return m_LimitDate; }

            set
            {
                if (m_LimitDate != value)
                {
                    m_LimitDate = value;
                    this.DataAccessInstance = null;
                }
            }
        }
        
        /// <summary>
        /// Mirrors TECAgingAggregate.GetDAInstance, but builds report classes that return one row
        /// per item instead of totals.
        /// </summary>
        internal override DataAccessCollector GetDAInstance()
        {
            var canceledActivityState = BTClassification.GetClassificationItemBySystemId(ActivityStatusIds.Canceled, ClassificationSystemIds.ActivityStatus, this.Context);
            DATECAgingBaseReport dataAccessInstance = null;
            switch (m_Type)
            {
                case TECAgingReportType.Client:
                    dataAccessInstance = new DATECAgingByClientReport(this.Context.Storage);
                    break;
                case TECAgingReportType.ERC:
                    dataAccessInstance = new DATECAgingByERCReport(this.Context.Storage);
                    break;
                case TECAgingReportType.ERD:
                    dataAccessInstance = new DATECAgingByERDReport(this.Context.Storage);
                    break;
                case TECAgingReportType.Employee:
                    dataAccessInstance = new DATECAgingByEmployeeReport(this.Context.Storage);
                    break;
                case TECAgingReportType.EmployeeCode:
                    dataAccessInstance = new DATECAgingByEmployeeCodeReport(this.Context.Storage);
                    break;
                case TECAgingReportType.EmployeeMatter:
                    dataAccessInstance = new DATECAgingByEmployeeMatterReport(this.Context.Storage);
                    break;
                default:
                    // Only the default, matter-based report gets the culture's language name.
                    dataAccessInstance = new DATECAgingByMatterReport(this.Context.Storage) { Language = this.Context.Culture.TwoLetterISOLanguageName};
                    break;
            }
            dataAccessInstance.CanceledActivityStateId = canceledActivityState?.Id ?? 0;
            dataAccessInstance.LimitDate = this.LimitDate;
            dataAccessInstance.Intervals = BTTEC.GetIntervals(this.Context);
            // This overload receives the built instance rather than the report type, so it must
            // run after the switch has chosen the class.
            dataAccessInstance.RestrictionCriteria = BTTEC.GetTECRestriction(this.Context, dataAccessInstance);
            return dataAccessInstance;
        }

        /// <summary>
        /// Each row's attribute collection becomes a TECAgingReportItem that shares the report's
        /// Context.
        /// </summary>
        protected override TECAgingReportItem CreateInstance(JCAttributeCollection attributes)
        {
            return new TECAgingReportItem(attributes, this.Context);
        }

        private OBVATO.Utilities.Logging.Logger m_logger;
        /// <summary>
        /// The logger is created on first access and cached in m_logger for later calls.
        /// </summary>
        private OBVATO.Utilities.Logging.Logger Log => m_logger ?? (m_logger = OBVATO.Utilities.Logging.Logger.GetLogger("OBVATO.Core.DataObjects.TECAgingReport"));
    }
}
