using System.Collections.Generic;
using OBVATO.Classes;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.Filter;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The filters of the user logins report: the end of the user's actor (active or not).
    /// </summary>
    public class UserLoginReportFilters : FilterCollection
    {
        public const string c_ActorEndKey = "user_actor_end";

        public UserLoginReportFilters(Context context) : base(context)
        {
        }

        public override void Initialize(bool loadItems = true)
        {
            AddRange(GetDefaultFilters(loadItems));
            base.Initialize(loadItems);
        }

        public override IEnumerable<IFilter> GetAllFilters(bool loadItems = false)
        {
            var filters = new List<IFilter>();
            filters.Add(new DateRangeFilter(CoreStrings.EndDate, c_ActorEndKey, null, UserLoginReportAttributes.UserActorEnd));
            return filters;
        }
    }
}
