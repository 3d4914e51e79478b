/*
 * A Yes/No filter on the ProvBadDebt report attribute, with two fixed items whose ids are 0 and 1;
 * the selected items become ORed criteria.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.Core.Filter
{
    public class AccountAgingProvisionFilter : MultiFilter
    {
        public AccountAgingProvisionFilter(string name, string key, Context context)
            : base(name, key, null, null, false, null)
        {            
            Add(new FilterItem(0, CoreStrings.TxtYes) { HasMatches = true });
            Add(new FilterItem(1, CoreStrings.TxtNo) { HasMatches = true });
        }

        public override ICriteria ToCriteria()
        {
            // When HasInput is false, the filter returns null rather than an empty Criteria.
            if (!HasInput)
                return null;

            Criteria criteria = new Criteria();

            // Id 0 maps to ProvBadDebt not equal to 0, and any other id maps to equal to 0.
            // Selecting both items ORs the two conditions, which covers every row.
            foreach (int id in (from item in Items where item.IsSelected == true select item.Id).ToArray())
                criteria.Add(new Criterion(null, AccountAgingReportAttributes.ProvBadDebt, 0, id == 0 ? Criterion.Operators.NotEqual : Criterion.Operators.Equal), Criteria.LogicalOperartors.Or);

            return criteria;
        }

        public override void SetHasMatches(List<JCAttributeCollection> results)
        {
            // A null result list marks both items as matching again and clears their selection;
            // any other list leaves them unchanged, but the HasMatches notification is raised
            // either way.
            if (results == null)
            {
                foreach (FilterItem item in Items)
                {
                    item.HasMatches = true;
                    item.IsSelected = false;
                }
            }
            NotifyPropertyChanged("HasMatches");
        }
    }
}
