using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using OBVATO.Classes;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.Filter
{
    /// <summary>
    /// Helpers of the filter collections: filters built from classifications and intervenor roles.
    /// </summary>
    public partial class FilterCollection
    {
        #region Helpers for the subclasses

        /// <summary>
        /// Adds the items of a system classification definition to a filter, after an empty item
        /// when the filter allows one and addEmptyItem is set.
        /// </summary>
        public void PopulateSystemClassDefFilter(MultiFilter filter, int classificationSystemId, Context context, bool addEmptyItem = true)
        {
            if (addEmptyItem && filter.AllowEmptyItem && !filter.Items.Any(x => x is EmptyFilterItem))
                filter.Add(new EmptyFilterItem(-1, filter.EmptyFilterName ?? CoreStrings.EmptyFilterItemName));

            ClassificationDef classificationDef = BTClassification.GetClassificationDef(context, classificationSystemId, true);
            if (classificationDef == null)
                return;

            IEnumerable<ClassificationItem> items = classificationDef.Items.Cast<ClassificationItem>();
            if (classificationDef.IsDefaultRank)
                items = items.OrderBy(x => x.StringValue);

            foreach (ClassificationItem item in items)
            {
                filter.Add(new FilterItem(item.Id, item.StringValue, false));
            }
        }

        /// <summary>
        /// Builds the filter of one classification definition, whose id follows keyPrefix in the
        /// key. With objectClassIds, only a definition of those classes is found.
        /// </summary>
        public ClassificationFilter CreateClassifFilter(string key, Enum entity, Enum attribute, Enum attributeOnEmpty, Context context, bool loadItems,
            Enum asAlias = null, Enum asAliasOnEmpty = null, string tableAlias = null, bool allowEmptyItem = true, int[] objectClassIds = null,
            string groupKey = c_ClassificationFilterPrefix, string keyPrefix = c_ClassificationFilterPrefix)
        {
            int classificationDefId;
            if (key == null || !key.StartsWith(keyPrefix) || !int.TryParse(key.Substring(keyPrefix.Length), out classificationDefId))
                return null;

            int[] classIds = objectClassIds ?? GetClassificationDefClassIds(classificationDefId, context);
            ClassificationFilter filter = BTFilter.CreateAllClassificationFilters(classIds, entity, attribute, attributeOnEmpty, context, loadItems, asAlias, asAliasOnEmpty, tableAlias, allowEmptyItem)
                .FirstOrDefault(x => x.Key == ClassificationFilter.ClassificationDefKeyPrefix + classificationDefId);
            if (filter == null)
                return null;

            // The filter keeps the caller's key and group, so it can be found and saved under them.
            return CopyClassificationFilter(filter, key, groupKey);
        }

        /// <summary>
        /// The classes a classification definition applies to.
        /// </summary>
        private static int[] GetClassificationDefClassIds(int classificationDefId, Context context)
        {
            ClassificationDef classificationDef = new ClassificationDef(context);
            classificationDef.Load(new Criterion(ListEntity.ClassificationDef, StandardAttributes.Id, classificationDefId, Criterion.Operators.Equal));
            if (classificationDef.Id != classificationDefId || classificationDef.DefLinks == null)
                return new int[0];
            return classificationDef.DefLinks.Select(x => x.ObjectClassId).Distinct().ToArray();
        }

        private static ClassificationFilter CopyClassificationFilter(ClassificationFilter filter, string key, string groupKey)
        {
            if (filter.Key == key && filter.GroupKey == groupKey)
                return filter;

            ClassificationFilter copy = new ClassificationFilter(filter.Name, key, filter.Entity, filter.Attribute, filter.AllowEmptyItem, filter.AttributeOnEmpty)
            {
                AsAlias = filter.AsAlias,
                AsAliasOnEmpty = filter.AsAliasOnEmpty,
                TableAlias = filter.TableAlias,
                GroupKey = groupKey,
                GroupName = filter.GroupName
            };
            foreach (TreeViewFilterItem item in filter.Items.Cast<TreeViewFilterItem>().ToList())
            {
                filter.Remove(item);
                copy.Add(item, null);
            }
            return copy;
        }

        /// <summary>
        /// Builds the filter on the actors holding an intervenor role in the matter, whose role id
        /// follows prefix in the key.
        /// </summary>
        public IFilter CreateReferenceRoleFilter(string key, string prefix, string groupKey, string groupName = null, Enum asAlias = null)
        {
            int roleId;
            if (key == null || !key.StartsWith(prefix) || !int.TryParse(key.Substring(prefix.Length), out roleId))
                return null;

            ClassificationItem role = GetReferenceRoles().FirstOrDefault(x => x.Id == roleId);
            if (role == null)
                return null;

            return CreateReferenceRoleFilter(role, prefix, groupKey, groupName, asAlias);
        }

        /// <summary>
        /// One intervenor role filter per role, but for the roles that do not designate a reference
        /// actor (IntervenorRoleFilter.IsExcludedReferenceRole).
        /// </summary>
        public IEnumerable<IFilter> GetAllReferenceRolesFilter(string prefix, string groupName = null, Enum asAlias = null)
        {
            return GetReferenceRoles().Select(x => CreateReferenceRoleFilter(x, prefix, prefix, groupName, asAlias)).ToList();
        }

        private IEnumerable<ClassificationItem> GetReferenceRoles()
        {
            ClassificationDef roles = BTClassification.GetClassificationDef(Context, ClassificationSystemIds.IntervenorRole, true);
            if (roles == null)
                return Enumerable.Empty<ClassificationItem>();
            return roles.Items.GetRecursiveList().Cast<ClassificationItem>().Where(x => !IntervenorRoleFilter.IsExcludedReferenceRole(x.SystemId));
        }

        private IFilter CreateReferenceRoleFilter(ClassificationItem role, string prefix, string groupKey, string groupName, Enum asAlias)
        {
            IntervenorRoleFilter filter = new IntervenorRoleFilter(role.StringValue, prefix + role.Id, role.Id)
            {
                GroupKey = groupKey,
                GroupName = groupName ?? CoreStrings.ReferenceRolesFilterGroup,
                AsAlias = asAlias
            };
            filter.Add(new EmptyFilterItem(-1, filter.EmptyFilterName ?? CoreStrings.EmptyFilterItemName));
            return filter;
        }

        #endregion
    }
}
