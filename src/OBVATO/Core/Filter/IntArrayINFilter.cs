using System;
using System.Linq;

namespace OBVATO.Core.Filter
{
    /// <summary>
    /// Multi-select filter over an integer column: the selected ids become an IN condition, the
    /// selected empty item an IS NULL condition, both joined by OR.
    /// </summary>
    public class IntArrayINFilter : MultiFilter
    {
        public IntArrayINFilter(string name, string key, Enum entity, Enum attribute, bool allowEmptyItem = false, Enum attributeOnEmpty = null, bool isGlobal = false)
                : base(name, key, entity, attribute, allowEmptyItem, attributeOnEmpty)
        {
            IsGlobal = isGlobal;
        }

        /// <summary>
        /// A filter on the listed object itself, outside the filter groups (e.g. the status of an
        /// invoice draft among the matter filters).
        /// </summary>
        public bool IsGlobal { get; }

        /// <summary>
        /// A filter on a column of a report (no entity): attributeRefField is the report's id column.
        /// </summary>
        public IntArrayINFilter(string name, string key, Enum attributeRefField)
                : this(name, key, null, attributeRefField)
        {
        }

        public override ICriteria ToCriteria()
        {
            if (!HasInput)
                return null;

            Criteria criteria = new Criteria();
            FilterItem emptyItem = AllowEmptyItem ? Items.FirstOrDefault(x => x is EmptyFilterItem) : null;
            if (emptyItem != null && emptyItem.IsSelected)
                criteria.Add(CreateEmptyCriteria(emptyItem), Criteria.LogicalOperartors.Or);

            object[] ids = Items.Where(x => x.IsSelected && !x.IsExcluded && x != emptyItem).Select(x => GetItemValue(x)).ToArray();
            if (ids.Length > 0)
                criteria.Add(CreateCriterion(ids, Criterion.Operators.In), Criteria.LogicalOperartors.Or);

            // Excluded items must not match, whatever else is selected.
            object[] excludedIds = Items.Where(x => x.IsSelected && x.IsExcluded && x != emptyItem).Select(x => GetItemValue(x)).ToArray();
            if (excludedIds.Length > 0)
            {
                Criteria result = new Criteria();
                result.Add(criteria, Criteria.LogicalOperartors.And);
                result.Add(CreateCriterion(excludedIds, Criterion.Operators.NotIn), Criteria.LogicalOperartors.And);
                return result;
            }

            return criteria;
        }

        /// <summary>
        /// The value an item stands for in the column; the item's id for integer columns.
        /// </summary>
        protected virtual object GetItemValue(FilterItem item)
        {
            return item.Id;
        }

        /// <summary>
        /// Builds the list condition on the column, or on the attribute text when one is set.
        /// </summary>
        protected ICriteria CreateCriterion(object[] values, Criterion.Operators listOperator)
        {
            if (AttributeLitteral != null)
            {
                string list = string.Join(",", values.Select(FormatLiteralValue));
                string op = listOperator == Criterion.Operators.NotIn ? "NOT IN" : "IN";
                return new Criterion(null, null, new Litteral($"{AttributeLitteral} {op} ({list})"), Criterion.Operators.Literal);
            }

            return new Criterion(Entity, Attribute, ConvertValues(values), listOperator, TableAlias);
        }

        /// <summary>
        /// Turns the item values into the typed array given to the query as one parameter.
        /// </summary>
        protected virtual Array ConvertValues(object[] values)
        {
            return values.Cast<int>().ToArray();
        }

        /// <summary>
        /// Writes one value inside an attribute text; only values the filter built itself get here.
        /// </summary>
        protected virtual string FormatLiteralValue(object value)
        {
            return Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
        }

        protected override ICriteria CreateEmptyCriteria(FilterItem firstItem)
        {
            Enum attribute = AttributeOnEmpty ?? Attribute;
            if (AttributeLitteral != null && AttributeOnEmpty == null)
                return new Criterion(null, null, new Litteral($"{AttributeLitteral} IS NULL"), Criterion.Operators.Literal);

            return new Criterion(Entity, attribute, null, Criterion.Operators.IsNull, TableAlias);
        }
    }
}
