/*
 * Marks which classification tree items occur in a result set, and builds the condition for the
 * empty item, which stands for rows without that classification. SetHasMatches reads the id array
 * of the first result row and flags each listed item as matching. It flags every ancestor of a
 * match as holding an inner match, then drops selections that no longer match. The empty item is
 * matched separately from the on-empty attribute's class lists, and CreateEmptyCriteria writes the
 * query side of that same test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities.Extensions;

#nullable enable

namespace OBVATO.Core.Filter
{
    public class ClassificationFilter : IntArrayOVERLAPTreeViewFilter
    {
        public const string ClassificationDefKeyPrefix = "classdef";

        public ClassificationFilter(string name, string key, Enum entity, Enum attribute, bool allowEmptyItem, Enum attributeOnEmpty = null)
                : base(name, key, entity, attribute, allowEmptyItem, attributeOnEmpty)
        {
        }

        public override void SetHasMatches(List<JCAttributeCollection> results)
        {
            if (results == null)
            {
                foreach (TreeViewFilterItem item in Items.Cast<TreeViewFilterItem>())
                {
                    item.Reset();
                }
            }
            else
            {
                var attribute = (AsAlias != null) ? AsAlias : Attribute;
                List<TreeViewFilterItem> flatItems = GetFlatItems();
                // Every item of the flattened tree starts as not matching; ToDictionary throws if
                // two items share an id.
                var itemIds = flatItems.ToDictionary(x => x.Id, x => false);
                int?[] lhsList = null;
                var first = results.FirstOrDefault();
                if (first != null)
                {
                    // Only the first row is read; an int?[] is used as is, a string[] is parsed,
                    // and any other type leaves no ids.
                    var sstr = first[attribute];
                    if (sstr is int?[])
                        lhsList = sstr.CastTo<int?[]>();
                    else if (sstr is string[])
                    {
                        lhsList = sstr.CastTo<string[]>().ParseToNullableIntArray();
                        // Writing the parsed array back lets a later call on the same row take the
                        // int?[] branch without parsing again.
                        first[attribute] = lhsList;
                    }
                }

                if ((lhsList != null) && lhsList.Any())
                {
                    foreach (int? catId in lhsList)
                    {
                        // Null entries are skipped; an id that belongs to no item only adds an
                        // unused key.
                        if (catId.HasValue)
                            itemIds[catId.Value] = true;
                    }
                }

                // Take care of the emptyFilterItem.
                if ((AttributeOnEmpty != null) && (first != null))
                {
                    // Empty results skip this block, so the empty item stays unmatched along with
                    // every other item.
                    var attributeOnEmpty = (AsAliasOnEmpty != null) ? AsAliasOnEmpty : AttributeOnEmpty;
                    var item = flatItems.FirstOrDefault(x => x is TreeViewEmptyFilterItem);
                    if (item != null)
                    {
                        // Math.Abs maps the item id to the class id, so an item id of -42 is
                        // looked up as the string "42".
                        var classId = Math.Abs(item.Id);
                        var classIdAsString = classId.ToString();
                        var strArray = first[attributeOnEmpty] as string[];
                        // The empty item matches when the list is missing or empty, when an entry
                        // is null, empty or "NULL", or when an entry's ';'-separated classes lack
                        // the class id; for class 42, "3;7" matches and "3;42" alone does not.
                        if (strArray != null && strArray.Any())
                        {
                            foreach (var elm in strArray)
                            {
                                if (string.IsNullOrEmpty(elm) || elm == "NULL")
                                {
                                    itemIds[item.Id] = true;
                                    break;
                                }
                                else
                                {
                                    HashSet<string> setOfClasses = new HashSet<string>(elm.Split(';'));
                                    if (!setOfClasses.Contains(classIdAsString))
                                    {
                                        itemIds[item.Id] = true;
                                        break;
                                    }
                                }
                            }
                        }
                        else
                            itemIds[item.Id] = true;
                    }
                }

                foreach (TreeViewFilterItem item in flatItems)
                {
                    // Inner matches are cleared in a separate pass first, so the upward walk below
                    // never stops at a flag left over from an earlier call.
                    item.HasInnerMatch = false; // We need to set it to false before update
                }

                foreach (TreeViewFilterItem item in flatItems)
                {
                    item.HasMatches = itemIds[item.Id];

                    if (item.HasMatches)
                    {
                        // Set parent has inner matches to true
                        for (TreeViewFilterItem parentItem = item.Parent; parentItem != null && !parentItem.HasInnerMatch; parentItem = parentItem.Parent)
                        {
                            parentItem.HasInnerMatch = true;
                        }
                    }

                    if (item.IsSelected && !item.HasMatches)
                    {
                        item.IsSelected = false;
                    }
                }
            }

            NotifyPropertyChanged(nameof(HasMatches));
        }

        protected override ICriteria CreateEmptyCriteria(FilterItem firstItem)
        {
            Criteria emptyItemCriteria = new Criteria();
            // Rows match when the on-empty attribute is null or does not overlap the class id,
            // which is [42] for a first item id of -42; the And of the first criterion is never
            // written, so only Or joins the two.
            emptyItemCriteria.Add(new Criterion(Entity, AttributeOnEmpty, null, Criterion.Operators.IsNull, TableAlias), Criteria.LogicalOperartors.And);
            // If the "+" + firstItem.ClassificationId (id of the associated TreeViewFilterItem) exists in the attribute
            // then criteria should not match the associated anyPermission for that attribute.
            // This situation is the typical difference between the permission entities anyPermission association and
            // the association with the classification definitions.
            emptyItemCriteria.Add(new Criterion(Entity, AttributeOnEmpty, new int[] { Math.Abs(firstItem.Id) }, Criterion.Operators.NotOverlaps, TableAlias), Criteria.LogicalOperartors.Or);

            return emptyItemCriteria;
        }

    }
}
