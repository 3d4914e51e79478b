/*
 * Builds the filter set for the external Jaltetro document report: entry source, info bureau, user
 * actor and folder. Initialize adds all four before calling the base, because the default filters
 * are the full set. CreateFilter rebuilds a single filter from its key constant. Each Create
 * method builds the filter against the indexed document attribute and points AsAlias at the
 * matching report column. It queries for items only when loadItems is true, so callers can get the
 * filter definitions without any database work. The folder filter is a tree built by recursion
 * over each folder's Children.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.Filter;

namespace OBVATO.Core.DataObjects
{
    public class ExternalJaltetroDocReportFilters : FilterCollection
    {
        #region Constants

        /// <summary>
        /// These keys are matched in CreateFilter, so each key must stay unique and equal to the
        /// key passed to its filter's constructor.
        /// </summary>
        public const string c_InfoBureauKey = "infobureau";
        public const string c_UserActorKey = "user_actor";
        public const string c_FolderKey = "folder";
        public const string c_SourceKey = "source";

        #endregion

        #region Constructor

        //*************************************************************************************************
        public ExternalJaltetroDocReportFilters(Context context) : base(context) { }

        #endregion

        #region Methods

        //*************************************************************************************************
        public override void Initialize(bool loadItems = true)
        {
            IEnumerable<IFilter> filters = GetDefaultFilters(loadItems);
            if (filters != null && filters.Any())
            {
                // Filters are added before base.Initialize so the base initialization runs with
                // them already in the collection.
                AddRange(filters);
            }

            base.Initialize(loadItems);
        }

        //*************************************************************************************************
        public override IFilter CreateFilter(string key, bool loadItems = true)
        {
            switch (key)
            {
                case c_InfoBureauKey:
                    return CreateInfoBureauFilter(loadItems);

                case c_UserActorKey:
                    return CreateUserActorFilter(loadItems);

                case c_FolderKey:
                    return CreateFolderFilter(loadItems);

                case c_SourceKey:
                    return CreateSourceFilter(loadItems);

                default:
                    // Keys not listed here are handled by the base collection.
                    return base.CreateFilter(key, loadItems);
            }
        }

        //*************************************************************************************************
        public override IEnumerable<IFilter> GetAllFilters(bool loadItems = false)
        {
            // The order of this list sets the order of the filters: source, info bureau, user
            // actor, folder.
            List<IFilter> filters = new List<IFilter>
            {
                CreateSourceFilter(loadItems)
            };

            IFilter filter = CreateInfoBureauFilter(loadItems);
            if (filter != null)
            {
                filters.Add(filter);
            }
            filters.Add(CreateUserActorFilter(loadItems));
            filters.Add(CreateFolderFilter(loadItems));

            return filters;
        }

        //*************************************************************************************************
        public override IEnumerable<IFilter> GetDefaultFilters(bool loadItems = false)
        {
            return GetAllFilters(loadItems);
        }

        //*************************************************************************************************
        private IFilter CreateInfoBureauFilter(bool loadItems = true)
        {
            // Allows the empty item. The alias maps the indexed OfficeId onto the report's
            // OfficeId column.
            IntArrayINFilter filter = new IntArrayINFilter(CoreStrings.BureauTitle, c_InfoBureauKey, IndexedJaltetroEntity.ExternalJaltetroDoc, IndexedExternalJaltetroDocAttributes.OfficeId, true, null) { AsAlias = ExternalJaltetroDocReportAttributes.OfficeId };

            if (loadItems)
            {
                // The empty item is added first with id -1, so it comes before the bureau items,
                // which follow in query order and are labelled with their Identifiant.
                filter.Add(new EmptyFilterItem(-1, CoreStrings.EmptyFilterItemName));
                InfoBureauCollection coll = new InfoBureauCollection(Context);
                coll.Query(new Enum[] {StandardAttributes.Id, InfoBureauAttributes.Identifiant});
                foreach (InfoBureau item in coll)
                {
                    filter.Add(new FilterItem(item.Id, item.Identifiant));
                }
            }

            return filter;
        }

        //*************************************************************************************************
        private IFilter CreateUserActorFilter(bool loadItems = true)
        {
            // Uses the actor-aware subclass, so actor items are not loaded here. They are added
            // from the result ids when match information is set.
            IntArrayINFilter filter = new ActorIntArrayINFilter(Context, CoreStrings.ActorFilter, c_UserActorKey, IndexedJaltetroEntity.ExternalJaltetroDoc, IndexedExternalJaltetroDocAttributes.UserActorId, true, null) { AsAlias = ExternalJaltetroDocReportAttributes.UserActorId };

            if (loadItems)
            {
                // Only the empty item is loaded up front. It is marked HasMatches ahead of time,
                // because there is no actor list to match it against at this point.
                filter.Add(new EmptyFilterItem(-1, CoreStrings.EmptyFilterItemName) { HasMatches = true });
            }

            return filter;
        }

        //*************************************************************************************************
        private IFilter CreateFolderFilter(bool loadItems = true)
        {
            IntArrayINTreeViewFilter filter = new IntArrayINTreeViewFilter(CoreStrings.JaltetroFolder, c_FolderKey, IndexedJaltetroEntity.ExternalJaltetroDoc, IndexedExternalJaltetroDocAttributes.FolderId, true, null) { AsAlias = ExternalJaltetroDocReportAttributes.FolderId };

            if (loadItems)
            {
                JaltetroFolderCollection coll = new JaltetroFolderCollection(Context);
                Enum[] attributes = { StandardAttributes.Id, JaltetroFolderAttributes.Name, HierarchicalAttributes.ParentId };
                Criteria criteria = new Criteria();
                // Restricts the query to folders whose ObjectId is null, which leaves out folders
                // attached to a specific object.
                criteria.Add(new Criterion(JaltetroEntity.JaltetroFolder, JaltetroFolderAttributes.ObjectId, null, Criterion.Operators.IsNull), Criteria.LogicalOperartors.And);
                coll.Query(attributes, criteria);
                // A null parent places the empty item at the root of the tree, ahead of the
                // folders.
                filter.Add(new TreeViewEmptyFilterItem(-1, CoreStrings.EmptyFilterItemName), null);

                if (coll.Count > 0)
                {
                    // Each queried folder is added at the root in name order, with its Children
                    // added beneath it.
                    foreach (JaltetroFolder folder in coll.OrderBy(x => x.Name))
                    {
                        AddSubFolderFilter(filter, folder, null);
                    }
                }
            }

            return filter;
        }

        //*************************************************************************************************
        protected IFilter CreateSourceFilter(bool loadItems = true)
        {
            // Does not allow an empty item. The source values are plain strings, so each item is
            // built from the value alone, without a numeric id.
            StringArrayINFilter filter = new StringArrayINFilter(CoreStrings.SourceFilter, c_SourceKey, IndexedJaltetroEntity.ExternalJaltetroDoc, IndexedExternalJaltetroDocAttributes.EntrySource, false, null) { AsAlias = ExternalJaltetroDocReportAttributes.EntrySource };

            if (loadItems)
            {
                IndexedExternalJaltetroDocCollection coll = new IndexedExternalJaltetroDocCollection(Context);
                // Items come from the distinct EntrySource values that are already stored in the
                // index, so only sources that actually occur are offered.
                var distinctValues = coll.GetDistinct<string>(IndexedExternalJaltetroDocAttributes.EntrySource);

                foreach (string item in distinctValues)
                {
                    filter.Add(new FilterItem(item));
                }
            }

            return filter;
        }

        //*************************************************************************************************
        private void AddSubFolderFilter(IntArrayINTreeViewFilter folderFilter, JaltetroFolder folder, TreeViewFilterItem parent)
        {
            TreeViewFilterItem item = new TreeViewFilterItem(folder.Id, folder.Name);
            folderFilter.Add(item, parent);

            foreach (JaltetroFolder childFolder in folder.Children.Cast<JaltetroFolder>().OrderBy(x => x.Name))
            {
                AddSubFolderFilter(folderFilter, childFolder, item);
            }
        }

        #endregion
    }
}
