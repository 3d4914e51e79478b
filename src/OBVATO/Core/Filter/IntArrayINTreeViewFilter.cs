/*
 * Turns the selected nodes of a tree filter into an IN test on an integer attribute, with an
 * optional IS NULL test when the first, empty item is selected. ToCriteria writes the test as raw
 * text when AttributeLitteral is set, and as a typed In criterion on Entity, Attribute and
 * TableAlias otherwise.
 */
using System;
using System.Linq;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DataObjects.Reflection;

namespace OBVATO.Core.Filter
{
    public class IntArrayINTreeViewFilter : TreeViewFilter
    {
        #region Constructors

        public IntArrayINTreeViewFilter(string name, string key, Enum entity, Enum attribute, bool allowEmptyItem, Enum attributeOnEmpty = null)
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
                // With AllowEmptyItem the empty item is taken to be the first top-level item;
                // First throws if Items is empty.
                FilterItem emptyItem = this.Items.First();
                if (emptyItem.IsSelected)
                {
                    result.Add(CreateEmptyCriteria(emptyItem), Criteria.LogicalOperartors.And);
                }
            }

            // Others
            int[] ids = GetFlatItems().Where(item => item.IsSelected == true).Select(item => item.Id).ToArray();
            if (this.AttributeLitteral != null)
            {
                // Example: a literal L with selected ids 4 and 7 yields "L IN (4,7)".
                var condition = new Litteral(this.AttributeLitteral.ToString() + $" IN ({ string.Join(",", ids) })");
                result.Add(new Criterion(null, null, condition, Criterion.Operators.Literal), Criteria.LogicalOperartors.Or);
            }
            else
            {
                result.Add(new Criterion(this.Entity, this.Attribute, ids, Criterion.Operators.In, TableAlias), Criteria.LogicalOperartors.Or);
            }

            return result;
        }

        protected override ICriteria CreateEmptyCriteria(FilterItem firstItem)
        {
            // Falls back to the filtered attribute when no separate attribute for the empty case
            // was given.
            Enum attributeOnEmpty = AttributeOnEmpty ?? this.Attribute;
            return new Criterion(this.Entity, attributeOnEmpty, null, Criterion.Operators.IsNull, TableAlias);
        }

        #endregion Overriden Methods
    }
}
