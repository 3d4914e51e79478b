using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.DataAccess;

namespace OBVATO.Core.Filter
{
    /// <summary>
    /// Profile filter of the employee list: keeps the rows whose user login (business.user_login
    /// of the report query) has a role link to one of the selected roles; the empty item (id -1)
    /// keeps the rows whose login has no role link, or that have no login.
    /// </summary>
    public class UserLoginRoleFilter : MultiFilter
    {
        public UserLoginRoleFilter(string name, string key, Enum entity, Enum attribute)
            : base(name, key, entity, attribute, true)
        {
        }

        public override bool Add(FilterItem item)
        {
            // The report rows carry no role ids, so every role is offered as a match.
            item.HasMatches = true;
            return base.Add(item);
        }

        public override bool HasMatches
        {
            get { return true; }
        }

        public override void SetHasMatches(List<JCAttributeCollection> results)
        {
        }

        public override ICriteria ToCriteria()
        {
            if (!HasInput)
                return null;

            Criteria result = new Criteria();

            FilterItem emptyItem = Items.FirstOrDefault(x => x is EmptyFilterItem);
            if (emptyItem != null && emptyItem.IsSelected)
                result.Add(CreateEmptyCriteria(emptyItem), Criteria.LogicalOperartors.Or);

            int[] ids = Items.Where(item => item.IsSelected && item != emptyItem).Select(item => item.Id).ToArray();
            if (ids.Length > 0)
            {
                var condition = new Litteral($"EXISTS (SELECT 1 FROM business.role_link WHERE business.role_link.user_login_id = business.user_login.id AND business.role_link.deleted = false AND business.role_link.role_id IN ({string.Join(",", ids)})) ");
                result.Add(new Criterion(null, null, condition, Criterion.Operators.Literal), Criteria.LogicalOperartors.Or);
            }

            return result;
        }

        protected override ICriteria CreateEmptyCriteria(FilterItem firstItem)
        {
            var condition = new Litteral("NOT EXISTS (SELECT 1 FROM business.role_link WHERE business.role_link.user_login_id = business.user_login.id AND business.role_link.deleted = false) ");
            return new Criterion(null, null, condition, Criterion.Operators.Literal);
        }
    }
}
