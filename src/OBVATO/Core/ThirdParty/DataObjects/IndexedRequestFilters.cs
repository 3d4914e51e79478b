/*
 * Builds the filters of the request list: a date range on the order date and enum filters on the
 * order type and status, each bound to a column of the request table. RequestReportFilters adds
 * the same three filters, one for one.
 */
using OBVATO.Core.BusinessTools;
using OBVATO.Core.ThirdParty.Resources;

namespace OBVATO.Core.ThirdParty.DataObjects
{
    /// <summary>
    /// Filters of the request list: order date, type and status.
    /// </summary>
    public class IndexedRequestFilters : Filter.FilterCollection
    {
        public IndexedRequestFilters(Core.DataObjects.Context context)
            : base(context)
        {
        }

        public override void Initialize(bool loadItems = true)
        {
            Add(new Filter.DateRangeFilter(ThirdPartyStrings.TxtOrderDate, "order_date",
                IndexedThirdPartyEntity.Request,
                IndexedRequestAttributes.OrderDate));

            Add(BTFilter.CreateEnumFilter<JCRequestType>(ThirdPartyStrings.TxtOrderType,
                IndexedThirdPartyEntity.Request,
                IndexedRequestAttributes.OrderType, true, Context, loadItems));

            Add(BTFilter.CreateEnumFilter<JCRequestStatus>(ThirdPartyStrings.TxtOrderStatus,
                IndexedThirdPartyEntity.Request,
                IndexedRequestAttributes.OrderStatus, true, Context, loadItems));

            // Called after the three Adds, with the same loadItems value that the enum filters
            // received.
            base.Initialize(loadItems);
        }
    }
}
