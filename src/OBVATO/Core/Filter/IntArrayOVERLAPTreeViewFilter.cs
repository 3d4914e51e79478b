/*
 * Follows the same flow as the IN tree filter, but matches the selected node ids with the Overlaps
 * operator on Entity and Attribute, and has no raw-literal path. The first item stands for the
 * empty choice and adds an IS NULL test when selected.
 */
using System;
using System.Linq;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects.Reflection;

namespace OBVATO.Core.Filter
{
    public class IntArrayOVERLAPTreeViewFilter : TreeViewFilter
    {
        #region Constructors

        public IntArrayOVERLAPTreeViewFilter(string name, string key, Enum entity, Enum attribute, bool allowEmptyItem, Enum attributeOnEmpty = null)
            : base(name, key, entity, attribute, allowEmptyItem, attributeOnEmpty)
        {
        }

        #endregion Constructors

        #region Overriden Methods

        public override ICriteria ToCriteria()
        {
            if (!HasInput)
                return null;

            Criteria result = new Criteria();

            // Empty item
            if (AllowEmptyItem)
            {
                FilterItem emptyItem = this.Items.First();
                if (emptyItem.IsSelected)
                {
                    result.Add(CreateEmptyCriteria(emptyItem), Criteria.LogicalOperartors.And);
                }
            }

            // Others
            int[] ids = GetFlatItems().Where(item => item.IsSelected == true).Select(item => item.Id).ToArray();
            // Every selected id from the whole tree, at any depth, goes into one Overlaps
            // criterion.
            result.Add(new Criterion(this.Entity, this.Attribute, ids, Criterion.Operators.Overlaps, TableAlias), Criteria.LogicalOperartors.Or);

            return result;
        }

        protected override ICriteria CreateEmptyCriteria(FilterItem firstItem)
        {
            // Uses AttributeOnEmpty when given, otherwise the filtered attribute itself.
            Enum attributeOnEmpty = AttributeOnEmpty ?? this.Attribute;
            return new Criterion(this.Entity, attributeOnEmpty, null, Criterion.Operators.IsNull, TableAlias);
        }

        #endregion Overriden Methods
    }
}
