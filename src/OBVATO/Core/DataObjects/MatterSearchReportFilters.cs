/*
 * Assembles the filter set for the matter search report. Initialize adds, in a fixed order, the
 * matter date filters, a result-type filter, and the matter type, status, responsible, assignee,
 * info bureau and classification filters, then calls the base Initialize. Most of these are built
 * by one lazily created IndexedMatterFilters and re-aliased to MatterSearchReportAttributes
 * columns, so the shared matter filter definitions target this report's result columns.
 */
using OBVATO.Classes;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.Filter;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using System.Collections.Generic;

namespace OBVATO.Core.DataObjects
{
    public class MatterSearchReportFilters : FilterCollection
    {
        public MatterSearchReportFilters(Context context) : base(context)
        {
        }
        public IEnumerable<string> SearchNames { get; set; }

        public override void Initialize(bool loadItems = true)
        {
            AddDateFilter();
            // AddIfNotNull skips filters that are not returned, so the collection can hold fewer
            // filters than listed here.
            this.AddIfNotNull(CreateResultWhereFilter(loadItems));
            this.AddIfNotNull(CreateMatterTypeFilter(loadItems));
            this.AddIfNotNull(CreateStatusFilter(loadItems));
            this.AddIfNotNull(CreateResponsibleFilter(loadItems));
            this.AddIfNotNull(CreateAssigneeFilter(loadItems));
            this.AddIfNotNull(CreateInfoBureauFilter(loadItems));
            var classifFilters = IndexedMatterFilter.GetAllClassificationsFilter(loadItems);
            if (classifFilters != null)
            {
                foreach (var item in classifFilters)
                {
                    // Each classification filter gets the item-id column as its alias and the
                    // definition-id column as its alias for the empty case.
                    item.AsAlias = MatterSearchReportAttributes.ClassificationItemIds;
                    item.AsAliasOnEmpty = MatterSearchReportAttributes.ClassificationDefIds;
                    this.Add(item);
                }
            }
            base.Initialize(loadItems);
        }

        /// <summary>
        /// With both start and end read permissions, three date filters are added: the combined
        /// active-range filter plus the opened and closed filters. With one permission only its
        /// single filter is added, and with neither, none.
        /// </summary>
        private void AddDateFilter()
        {
            if (PermissionManager.Instance.HasAccess(FeatureIds.MatterStartProperty, BTFeaturePermission.Actions.Read, Context) &&
                PermissionManager.Instance.HasAccess(FeatureIds.MatterEndProperty, BTFeaturePermission.Actions.Read, Context))
            {
                Add(new MultiDateRangeFilter(CoreStrings.MatterActiveDateRange, "start_end_time_matter", IndexedDataEntity.Matter, IndexedMatterAttributes.Start, IndexedMatterAttributes.End));


            }

            if (PermissionManager.Instance.HasAccess(FeatureIds.MatterStartProperty, BTFeaturePermission.Actions.Read, Context))
            {
                Add(new DateRangeFilter(CoreStrings.OpenedAtFilter, "start_time_matter", IndexedDataEntity.Matter, IndexedMatterAttributes.Start));
            }

            if (PermissionManager.Instance.HasAccess(FeatureIds.MatterEndProperty, BTFeaturePermission.Actions.Read, Context))
            {
                Add(new DateRangeFilter(CoreStrings.ClosedAtFilter, "end_time_matter", IndexedDataEntity.Matter, IndexedMatterAttributes.End));
            }            
        }

        private IFilter CreateResultWhereFilter(bool loadItems)
        {
            // The filter has no entity and works on the report's own Where column, with AsAlias
            // set to the same column.
            var filter = new StringArrayINFilter(CoreStrings.SearchResultResultType, "result_type", null, MatterSearchReportAttributes.Where, false)
            {
                AsAlias = MatterSearchReportAttributes.Where
            };
            // The items carry only the four localized result-type strings.
            if (loadItems)
            {
                filter.Add(new FilterItem(CoreStrings.SearchResultNoteMatter));
                filter.Add(new FilterItem(CoreStrings.SearchResultNoteActivity));
                filter.Add(new FilterItem(CoreStrings.SearchResultRefIntervenor));
                filter.Add(new FilterItem(CoreStrings.SearchResultRefRelation));
            }
            return filter;
        }

        private IFilter CreateResponsibleFilter(bool loadItems = true)
        {
            // The wrappers below share this pattern: take the filter from IndexedMatterFilters
            // and, when one is returned, point its AsAlias at the matching report column.
            var filter = IndexedMatterFilter.CreateResponsibleFilter(loadItems);
            if (filter != null)
            {
                filter.AsAlias = MatterSearchReportAttributes.ERDId;
            }
            return filter;
        }

        private IFilter CreateMatterTypeFilter(bool loadItems = true)
        {
            var filter = IndexedMatterFilter.CreateMatterTypeFilter(loadItems);
            if(filter != null)
            {
                filter.AsAlias = MatterSearchReportAttributes.MatterType;
            }
            return filter;
        }

        private IFilter CreateStatusFilter(bool loadItems = true)
        {
            var filter = IndexedMatterFilter.CreateStatusFilter(loadItems);
            if (filter != null)
            {
                filter.AsAlias = MatterSearchReportAttributes.MatterState;
            }
            return filter;
        }

        private IFilter CreateAssigneeFilter(bool loadItems = true)
        {
            var filter = IndexedMatterFilter.CreateAssigneeFilter(loadItems);
            if (filter != null)
            {
                filter.AsAlias = MatterSearchReportAttributes.AssigneeIds;
            }
            return filter;
        }

        private IFilter CreateInfoBureauFilter(bool loadItems = true)
        {
            var filter = IndexedMatterFilter.CreateInfoBureauFilter(loadItems);
            if(filter != null)
            {
                filter.AsAlias = MatterSearchReportAttributes.InfoBureauId;
            }
            return filter;
        }
        /// <summary>
        /// Created on first use and then reused, so every filter built by one instance comes from
        /// the same IndexedMatterFilters.
        /// </summary>
        IndexedMatterFilters m_IndexedMatterFilter;
        public IndexedMatterFilters IndexedMatterFilter
        {
            get
            {
                if (m_IndexedMatterFilter == null)
                {
                    m_IndexedMatterFilter = new IndexedMatterFilters(Context);
                }
                return m_IndexedMatterFilter;
            }
        }
    }
}
