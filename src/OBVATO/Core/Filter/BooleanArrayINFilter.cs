/*
 * Turns a yes/no selection into criteria on a boolean column by reusing the array IN filter of its
 * base class. Item id 0 maps to true and any other id maps to false; those values are converted to
 * a bool array and written as TRUE or FALSE literals. ToCriteria drops the condition when both
 * answers are chosen. SetHasMatches reads the distinct values from the first result row and marks
 * which items still match. Items that no longer match are deselected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.DataAccess;

namespace OBVATO.Core.Filter
{
    /// <summary>
    /// Yes/no filter over a boolean column: item 0 stands for true and item 1 for false, as the
    /// filter collections create them.
    /// </summary>
    public class BooleanArrayINFilter : IntArrayINFilter
    {
        public BooleanArrayINFilter(string name, string key, Enum entity, Enum attribute, bool allowEmptyItem = false, Enum attributeOnEmpty = null)
            : base(name, key, entity, attribute, allowEmptyItem, attributeOnEmpty)
        {
        }

        protected override object GetItemValue(FilterItem item)
        {
            // Only item id 0 gives true; item id 1, like any other id, gives false.
            return item.Id == 0;
        }

        protected override Array ConvertValues(object[] values)
        {
            // Every value must already be a bool, because Cast<bool> throws InvalidCastException
            // on any other type.
            return values.Cast<bool>().ToArray();
        }

        protected override string FormatLiteralValue(object value)
        {
            return (bool)value ? "TRUE" : "FALSE";
        }

        public override ICriteria ToCriteria()
        {
            // Both answers selected (without exclusion) restrict nothing.
            var selected = Items.Where(x => x.IsSelected && !(x is EmptyFilterItem)).ToList();
            // For example, true and false both selected, neither excluded and the empty item not
            // selected means every non-null row passes, so null is returned and no condition is
            // added. Any other combination goes through the base criteria.
            if (selected.Count == 2 && selected.All(x => !x.IsExcluded) && !Items.Any(x => x is EmptyFilterItem && x.IsSelected))
                return null;
            return base.ToCriteria();
        }

        /// <summary>
        /// Result rows hold the distinct values as text ("true"/"false" or "t"/"f").
        /// </summary>
        public override void SetHasMatches(List<JCAttributeCollection> results)
        {
            // When there are no results, or while the filter is editable, matches are left to the
            // base class.
            if (results == null || IsEditable)
            {
                base.SetHasMatches(results);
                return;
            }

            // The alias is used when one is set, since the result rows are keyed by it.
            var attribute = AsAlias ?? Attribute;
            bool hasTrue = false, hasFalse = false, hasNull = false;
            var first = results.FirstOrDefault();
            // Only the first result row is read: its value for the attribute must be a string
            // array of the distinct values. Otherwise all three flags stay false.
            if (first != null && first[attribute] is string[] texts)
            {
                foreach (string text in texts)
                {
                    // Null counts as empty. "true" in any case, "t" and "1" count as true, and any
                    // other text counts as false. For example, {"t", null} sets hasTrue and
                    // hasNull but not hasFalse.
                    if (text == null)
                        hasNull = true;
                    else if (text.Equals("true", StringComparison.OrdinalIgnoreCase) || text == "t" || text == "1")
                        hasTrue = true;
                    else
                        hasFalse = true;
                }
            }

            foreach (FilterItem item in Items)
            {
                // The empty item can match only when AllowEmptyItem is set and a null was found.
                // Item 0 follows hasTrue and the other items follow hasFalse.
                if (item is EmptyFilterItem)
                    item.HasMatches = AllowEmptyItem && hasNull;
                else
                    item.HasMatches = item.Id == 0 ? hasTrue : hasFalse;

                // A selected item that has no matches is deselected, so a stale choice cannot hide
                // every row.
                if (item.IsSelected && !item.HasMatches)
                    item.IsSelected = false;
            }

            // Raised once after all items have been updated, and not once for each item.
            NotifyPropertyChanged(nameof(HasMatches));
        }
    }
}
