/*
 * Sets up the request report's filters: an order date range and the order type and status. All
 * three point at the request list table, which the report's FROM starts from unaliased, so no join
 * alias is needed for them. The set is identical to IndexedRequestFilters.
 */
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.ThirdParty.Resources;

namespace OBVATO.Core.ThirdParty.DataObjects
{
    /// <summary>
    /// Filters of the request report: order date, type and status (columns of the request list,
    /// which the report starts from).
    /// </summary>
    public class RequestReportFilters : FilterCollection
    {
        public RequestReportFilters(Context context)
            : base(context)
        {
        }

        public override void Initialize(bool loadItems = true)
        {
            // "order_date" matches the column name that the schema maps to
            // IndexedRequestAttributes.OrderDate.
            Add(new DateRangeFilter(ThirdPartyStrings.TxtOrderDate, "order_date",
                IndexedThirdPartyEntity.Request,
                IndexedRequestAttributes.OrderDate));

            Add(BTFilter.CreateEnumFilter<JCRequestType>(ThirdPartyStrings.TxtOrderType,
                IndexedThirdPartyEntity.Request,
                IndexedRequestAttributes.OrderType, true, Context, loadItems));

            Add(BTFilter.CreateEnumFilter<JCRequestStatus>(ThirdPartyStrings.TxtOrderStatus,
                IndexedThirdPartyEntity.Request,
                IndexedRequestAttributes.OrderStatus, true, Context, loadItems));

            // Called only after all three filters have been added, and it receives the same
            // loadItems as the enum filters.
            base.Initialize(loadItems);
        }
    }
}
