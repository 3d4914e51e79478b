/*
 * Filters rows whose integer-array attribute shares at least one id with the selected items, and
 * can also accept rows where the attribute is null.
 */
using System;
using System.Linq;
using OBVATO.Core.DataObjects;

namespace OBVATO.Core.Filter
{
    public class IntArrayOVERLAPFilter : MultiFilter
    {
        public IntArrayOVERLAPFilter(string name, string key, Enum entity, Enum attribute, bool allowEmptyItem = false, Enum attributeOnEmpty = null)
                : base(name, key, entity, attribute, allowEmptyItem, attributeOnEmpty)
        {
        }

        public override ICriteria ToCriteria()
        {
            if (HasInput == false && HasMatches == false)
                return null;

            Criteria criteria = new Criteria();
            if (AllowEmptyItem)
            {
                // Items.First() throws on an empty item list, so a filter with AllowEmptyItem
                // needs at least one item; the empty item is recognized only when it comes first
                // and carries the common empty name.
                FilterItem firstItem = Items.First();
                if (firstItem.IsSelected && firstItem.Name == CoreStrings.EmptyFilterItemName)
                {
                    criteria.Add(CreateEmptyCriteria(firstItem), Criteria.LogicalOperartors.And);
                }
            }

            // A selected empty item's id is included too; with items -1, 3 and 8 selected the ids
            // are [-1, 3, 8], joined by Or to the null test.
            var allIds = Items
                .Where(item => item.IsSelected)
                .Select(item => item.Id)
                .ToArray();
            if (allIds.Length == 0)
                return null;

            if (AttributeLitteral != null)
            {
                // The literal form writes the PostgreSQL overlap operator directly, for example
                // "<literal> && ARRAY[3,8]".
                criteria.Add(new Criterion(null, null, new Litteral($"{AttributeLitteral} && ARRAY[{string.Join(",", allIds)}]"), Criterion.Operators.Literal), Criteria.LogicalOperartors.Or);
            }
            else
            {
                criteria.Add(new Criterion(Entity, Attribute, allIds, Criterion.Operators.Overlaps, TableAlias), Criteria.LogicalOperartors.Or);
            }

            return criteria;
        }

        protected override ICriteria CreateEmptyCriteria(FilterItem firstItem)
        {
            Enum attribute = (AttributeOnEmpty != null) ? AttributeOnEmpty : Attribute;
            return new Criterion(Entity, attribute, null, Criterion.Operators.IsNull, TableAlias);
        }
    }
}
