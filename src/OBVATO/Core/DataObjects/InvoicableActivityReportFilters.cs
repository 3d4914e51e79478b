using System.Collections.Generic;
using OBVATO.Classes;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.Filter;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The filters of the invoicable activities report: activity date, outlay or fee, judiciary or not, and the activities' classifications.
    /// </summary>
    public class InvoicableActivityReportFilters : FilterCollection
    {
        public const string c_StartTimeKey = "invoicable_start_time";
        public const string c_IsOutlayKey = "invoicable_is_outlay";
        public const string c_IsLegalFeeKey = "invoicable_is_legal_fee";

        public InvoicableActivityReportFilters(Context context) : base(context)
        {
        }

        /// <summary>
        /// The matters whose activities the report shows; all when null.
        /// </summary>
        public int[] MatterIds { get; set; }

        /// <summary>
        /// The filters' conditions, limited to the activities of MatterIds.
        /// </summary>
        public override Criteria ToCriteria()
        {
            Criteria criteria = base.ToCriteria();
            if (MatterIds != null)
                criteria.Add(new Criterion(null, InvoicableActivityReportAttributes.MatterId, MatterIds, Criterion.Operators.In), Criteria.LogicalOperartors.And);
            return criteria;
        }

        public override void Initialize(bool loadItems = true)
        {
            AddRange(GetDefaultFilters(loadItems));
            base.Initialize(loadItems);
        }

        public override IEnumerable<IFilter> GetAllFilters(bool loadItems = false)
        {
            var filters = new List<IFilter>();
            filters.Add(new DateRangeFilter(CoreStrings.ActivityDate, c_StartTimeKey, null, InvoicableActivityReportAttributes.StartTime));
            filters.Add(CreateYesNoFilter(CoreStrings.ActivityOutlay, c_IsOutlayKey, null, InvoicableActivityReportAttributes.IsOutlay, loadItems));
            filters.Add(CreateYesNoFilter(CoreStrings.ActivityJudiciary, c_IsLegalFeeKey, null, InvoicableActivityReportAttributes.IsLegalFee, loadItems));
            filters.AddRange(BTFilter.CreateAllClassificationFilters(new[] { ClassIds.Get(typeof(Activity)) }, null, InvoicableActivityReportAttributes.ClassificationItemIds, InvoicableActivityReportAttributes.ClassificationDefIds, Context, loadItems));
            return filters;
        }
    }
}
