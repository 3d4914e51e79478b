/*
 * Defines the two filters of the user sessions report: a date range on the session login time and
 * a yes/no filter on the session being closed. Initialize adds the default set before the base
 * initialization runs, and GetAllFilters lists every filter the report offers.
 */
using System.Collections.Generic;
using OBVATO.Classes;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.Filter;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The filters of the user sessions report: login time and closing.
    /// </summary>
    public class UserSessionReportFilters : FilterCollection
    {
        /// <summary>
        /// Keys that identify the two filters; they are public so other code can name the same
        /// filters.
        /// </summary>
        public const string c_LoginTimeKey = "session_login_time";
        public const string c_ClosedKey = "session_closed";

        public UserSessionReportFilters(Context context) : base(context)
        {
        }

        public override void Initialize(bool loadItems = true)
        {
            // The defaults are added before base.Initialize, so the base initialization works on a
            // filled collection.
            AddRange(GetDefaultFilters(loadItems));
            base.Initialize(loadItems);
        }

        public override IEnumerable<IFilter> GetAllFilters(bool loadItems = false)
        {
            var filters = new List<IFilter>();
            filters.Add(new DateRangeFilter("Date", c_LoginTimeKey, null, UserSessionReportAttributes.SessionLoginTime));
            // loadItems is passed on only to the yes/no filter, because the date range filter
            // takes no such argument.
            filters.Add(CreateYesNoFilter(CoreStrings.TxtCancelled, c_ClosedKey, null, UserSessionReportAttributes.SessionClosed, loadItems));
            return filters;
        }
    }
}
