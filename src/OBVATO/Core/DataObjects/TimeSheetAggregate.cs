/*
 * Exposes a time sheet aggregation as eight nullable decimal totals (overall time and amount, plus
 * billable and non-billable outlay, fee and time) read from the inherited attribute collection. It
 * also supplies the data access object that fills those attributes.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Core.Filter;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Helpers;

namespace OBVATO.Core.DataObjects
{
    public class TimeSheetAggregate : AggregateObject
    {
        public TimeSheetAggregate(Context context) : base(context) { }

        /// <summary>
        /// Each total converts the stored attribute with CastTo&lt;decimal?&gt;, so callers must be
        /// ready for a null total.
        /// </summary>
        public decimal? TotalTime => Attributes[TimeSheetAggregateAttributes.TotalTime].CastTo<decimal?>();
        public decimal? TotalAmount => Attributes[TimeSheetAggregateAttributes.TotalAmount].CastTo<decimal?>();
        public decimal? TotalOutlayBillable => Attributes[TimeSheetAggregateAttributes.TotalOutlayBillable].CastTo<decimal?>();
        public decimal? TotalOutlayNonBillable => Attributes[TimeSheetAggregateAttributes.TotalOutlayNonBillable].CastTo<decimal?>();
        public decimal? TotalFeeBillable => Attributes[TimeSheetAggregateAttributes.TotalFeeBillable].CastTo<decimal?>();
        public decimal? TotalFeeNonBillable => Attributes[TimeSheetAggregateAttributes.TotalFeeNonBillable].CastTo<decimal?>();
        public decimal? TotalTimeBillable => Attributes[TimeSheetAggregateAttributes.TotalTimeBillable].CastTo<decimal?>();
        public decimal? TotalTimeNonBillable => Attributes[TimeSheetAggregateAttributes.TotalTimeNonBillable].CastTo<decimal?>();

        protected override DataAccessAggregation GetDAInstance()
        {
            // A new data access object is built on every call, carrying the current user's actor
            // id as the context reports it at that moment.
            return new DATimeSheetAggregate(Context.Storage)
            {
                CurrentUserActorId = Context.GetCurrentUserActorId()
            };
        }
    }
}
