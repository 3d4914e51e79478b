/*
 * Provides the filter set for system classification reports, with four filters: system flag,
 * matter type, display as main or child tile, and availability for use. Initialize adds all of
 * them as defaults before the base initialization. CreateFilter maps each key constant to its
 * builder and passes any other key to the base collection. The matter type filter depends on a
 * permission check and can be null.
 */
using System.Collections.Generic;
using System.Linq;
using OBVATO.Classes;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Utilities;

namespace OBVATO.Core
{
    public class SystemClassificationReportFilters : FilterCollection
    {
        public const string c_MatterTypeKey = "types";
        public const string c_IsSystemKey = "IsSystem";
        public const string c_DisplayTypeKey = "display_as";
        public const string c_AvalaibalityTypeKey = "avalaibality";

        public SystemClassificationReportFilters(Context context) : base(context)
        {
        }

        public override void Initialize(bool loadItems = true)
        {
            var defaultFilters = GetDefaultFilters(loadItems);
            if (defaultFilters != null && defaultFilters.Any())
            {
                AddRange(defaultFilters);
            }

            base.Initialize(loadItems);
        }

        public override IFilter CreateFilter(string key, bool loadItems = true)
        {
            switch (key)
            {
                case c_MatterTypeKey:
                    return CreateMatterTypeFilter(loadItems);
                case c_IsSystemKey:
                    return CreateSystemFilter(loadItems);
                case c_DisplayTypeKey:
                    return CreateDisplayFilter(loadItems);
                case c_AvalaibalityTypeKey:
                    return CreateAvailabalityFilter(loadItems);
                default:
                    return base.CreateFilter(key, loadItems);
            }
        }

        public override IEnumerable<IFilter> GetAllFilters(bool loadItems = false)
        {
            // The list can contain a null entry, because CreateMatterTypeFilter returns null when
            // access is denied.
            return new List<IFilter> { CreateSystemFilter(loadItems), CreateMatterTypeFilter(loadItems), CreateDisplayFilter(loadItems), CreateAvailabalityFilter(loadItems) };
        }

        public override IEnumerable<IFilter> GetDefaultFilters(bool loadItems = false)
        {
            return GetAllFilters(loadItems);
        }

        public IntArrayINFilter CreateMatterTypeFilter(bool loadItems = true)
        {
            // The filter is built only when the permission manager grants this access check for
            // the context. Otherwise the method returns null.
            if (Singleton<PermissionManager>.Instance.HasAccess(-729, 1, this.Context))
            {
                // Compares against based_on_system_id, falling back to system_id when that column
                // is null.
                IntArrayINFilter matterTypeFilter = new IntArrayINFilter(CoreStrings.MatterTypes, c_MatterTypeKey, null, ClassificationReportAttributes.BasedOnSystemId, false) { AttributeLitteral = new Litteral("COALESCE(list.classification_item.based_on_system_id, list.classification_item.system_id)") };
                if (loadItems)
                {
                    // Items are loaded from the MatterTypes classification system.
                    PopulateSystemClassDefFilter(matterTypeFilter, ClassificationSystemIds.MatterTypes, Context);
                }

                return matterTypeFilter;
            }

            return null;
        }

        protected IFilter CreateSystemFilter(bool loadItems = true)
        {
            // The check is true when the item has a system id. Item 0 is Yes and item 1 is No.
            var isSystemFilter = new BooleanArrayINFilter(CoreStrings.System, c_IsSystemKey, null, ClassificationReportAttributes.IsSystem, false) { AttributeLitteral = new Litteral("(list.classification_item.system_id IS NOT NULL)") };
            if (loadItems)
            {
                isSystemFilter.Add(new FilterItem(0, CoreStrings.TxtYes));
                isSystemFilter.Add(new FilterItem(1, CoreStrings.TxtNo));
            }

            return isSystemFilter;
        }

        private IFilter CreateDisplayFilter(bool loadItems = true)
        {
            // The expression is true when an item is its own group or has group 0. Item 0 is
            // labelled main tile and item 1 child tile.
            var displayFilter = new BooleanArrayINFilter(CoreStrings.Display, c_DisplayTypeKey, null, ClassificationReportAttributes.GroupId, false) { AttributeLitteral = new Litteral("(list.classification_item.group_id = list.classification_item.id OR list.classification_item.group_id = 0)") };
            if (loadItems)
            {
                displayFilter.Add(new FilterItem(0, CoreStrings.MainTile));
                displayFilter.Add(new FilterItem(1, CoreStrings.ChildTile));
            }

            return displayFilter;
        }

        private IFilter CreateAvailabalityFilter(bool loadItems = true)
        {
            // Unlike the other filters, this one uses the ClassificationItem entity's IsSelectable
            // attribute rather than a SQL literal, exposed under the report alias IsSelectable.
            // Item 0 is Yes and item 1 is No.
            var availabilityFilter = new BooleanArrayINFilter(CoreStrings.AvailableForUse, c_AvalaibalityTypeKey, ListEntity.ClassificationItem, HierarchicalAttributes.IsSelectable, false) { AsAlias = ClassificationReportAttributes.IsSelectable };
            if (loadItems)
            {
                availabilityFilter.Add(new FilterItem(0, CoreStrings.TxtYes));
                availabilityFilter.Add(new FilterItem(1, CoreStrings.TxtNo));
            }

            return availabilityFilter;
        }
    }
}
