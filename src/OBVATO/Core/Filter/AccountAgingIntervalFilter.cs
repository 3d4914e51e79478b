/*
 * A multi-select filter with one item per aging interval. Each selected item becomes a "column
 * greater than zero" criterion on the matching report attribute, and these criteria are ORed
 * together.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Core.BusinessTools;
using System;
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.Core.Filter
{
    public class AccountAgingIntervalFilter : MultiFilter
    {
        public AccountAgingIntervalFilter(string name, string key, Context context)
            : base(name, key, null, null, false, null)
        {
            m_Intervals = BTAccountAging.GetIntervals(context);
            // This list is read in parallel with m_Intervals: interval i gets the enum at index i,
            // so this list must be at least as long as the interval list.
            m_IntervalEnumList = BTAccountAging.GetIntervalEnumList();
            if (m_Intervals != null)
            {
                for(int i = 0; i < m_Intervals.Count; i++)
                {
                    var interval = m_Intervals[i];
                    // A zero Item2 switches to the single-bound text. For example, (31, 60) uses
                    // TxtAging_X_to_Y with 31 and 60, while (90, 0) uses TxtAgingMore_X with 90.
                    string title = interval.Item2 != 0 ? string.Format(CoreStrings.TxtAging_X_to_Y, interval.Item1, interval.Item2) : string.Format(CoreStrings.TxtAgingMore_X, interval.Item1);
                    Add(new FilterItem((int)m_IntervalEnumList[i], title) { HasMatches = true });
                }
            }
        }

        public override ICriteria ToCriteria()
        {
            if (!HasInput)
                return null;

            Criteria criteria = new Criteria();

            // Each selected item's Id is cast back to its report attribute, and a row passes if
            // any selected attribute is greater than zero.
            foreach (int id in (from item in Items where item.IsSelected == true select item.Id).ToArray())
                criteria.Add(new Criterion(null, (AccountAgingReportAttributes)id, 0, Criterion.Operators.GreaterThan), Criteria.LogicalOperartors.Or);

            return criteria;
        }

        public override void SetHasMatches(List<JCAttributeCollection> results)
        {
            // A null result list resets every item to matching and unselected; any other list
            // leaves the items as they are.
            if(results == null)
            {
                foreach (FilterItem item in Items)
                {
                    item.HasMatches = true;
                    item.IsSelected = false;
                }
            }
            NotifyPropertyChanged("HasMatches");
        }

        List<AccountAgingReportAttributes> m_IntervalEnumList;
        List<Tuple<int, int>> m_Intervals;
    }
}
