/*
 * Copies box and filing values from activity metadata onto indexed matters during migration of the
 * schema named by DAIndexedDataSchema2_1_0.c_name. It counts the matters whose End attribute is
 * set and loads them in pages of 500, sorted by Id. For each page, one query loads the activities
 * of a single activity definition. Each matter takes its values from its last activity in Id
 * order, appends them to its search parts and is saved. The first failing load or save ends the
 * migration with that status.
 */
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Filter;
using OBVATO.Core.MetaData;

namespace OBVATO.Core.DataObjects
{
    using System.Linq;
    using OBVATO.Core.Storage;
    using OBVATO.Core.Types;
    using OBVATO.Utilities.Logging;

    /// <summary>
    /// A schema derived from <see cref="Schema" />
    /// </summary>
    public sealed class IndexedDataSchema2_1_0 : Schema
    {
        /// <summary>
        /// Standard constructor
        /// </summary>
        public IndexedDataSchema2_1_0() : base(DAIndexedDataSchema2_1_0.c_name) { AddParent("IndexedDataSchema_1_61"); }

        /// <summary>
        /// Get the corresponding data access object
        /// </summary>
        /// <param name="storage">The DB Server</param>
        /// <returns>A <see cref="DASchema" /></returns>
        internal override DASchema GetDataAccessInstance(DbStorage storage) { return new DAIndexedDataSchema2_1_0(storage); }

        protected override Status Migrate(DbStorage storage, OBVATO.Core.Types.IJCProgress progress)
        {
            // Create context
            Context context = new Context();
            context.Storage = storage;
            context.CurrentUserCode = "jcupdate";
            context.Mode = ContextMode.Migration;
            var status = Status.Success;
            // Page size for loading matters, and also the offset step between pages.
            const uint ilimit = 500;

            var itemType = BTActivityDefinition.GetActivityDefinition(2, context);
            // If the definition lookup returns null there is nothing to copy from, so the
            // migration returns Success without touching any matter.
            if (itemType == null) return status;

            var indexedMatters = new IndexedMatterCollection(context, null);
            var sortDescriptor = new SortDescriptor();
            // Ascending Id order keeps the pages in the same order from one offset load to the
            // next. Saving a matter does not change End, so the filtered set stays the same while
            // the loop runs.
            sortDescriptor.Add(IndexedDataEntity.Matter, StandardAttributes.Id, SortOrder.Ascending);
            var criteria = new Criteria();
            criteria.Add(new Criterion(IndexedDataEntity.Matter, IndexedMatterAttributes.End, null, Criterion.Operators.IsNotNull), Criteria.LogicalOperartors.And);
            var count = indexedMatters.QueryCount(criteria);
            // The progress object is optional; when given, it is reset and its maximum is set to
            // the matter count.
            if (progress != null)
            {
                progress.Value = 0;
                progress.Maximum = count;
            }

            // The page count is count / 500 + 1. For 1200 matters that gives 3 pages at offsets 0,
            // 500 and 1000. For exactly 1000 it also gives 3 pages, and the last one comes back
            // empty and is skipped by the Count check.
            for (int i = 0, icount = (int)(count / (long) ilimit) + 1; i < icount; i++)
            {
                indexedMatters = new IndexedMatterCollection(context, null);
                indexedMatters.SortDescriptor = sortDescriptor;
                status = indexedMatters.Load(criteria, (uint)i * ilimit, ilimit);
                if (status != Status.Success) return status;

                if (indexedMatters.Count > 0)
                {
                    var activities = new ActivityCollection(context);
                    var criteria2 = new Criteria();
                    // One query per page fetches the activities of every matter on the page,
                    // restricted to the definition found above.
                    criteria2.Add(new Criterion(EventEntity.Activity, ActivityAttributes.MatterId, indexedMatters.Select(x => x.Id).ToArray(), Criterion.Operators.In), Criteria.LogicalOperartors.And);
                    criteria2.Add(new Criterion(EventEntity.Activity, ActivityAttributes.DefinitionId, itemType.Id, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
                    activities.SortDescriptor.Add(EventEntity.Activity, StandardAttributes.Id, SortOrder.Ascending);
                    status = activities.Load(criteria2, 0, 0);
                    if (status != Status.Success) return status;

                    foreach (IndexedMatter indexedMatter in indexedMatters)
                    {
                        // Activities are sorted by ascending Id, so LastOrDefault picks the
                        // matter's activity with the highest Id.
                        var activity = activities.LastOrDefault(x => x.MatterId == indexedMatter.Id);
                        if (activity != null)
                        {
                            var fmd = activity.MetaDataCollection.GetData<FilingBoxMetaData>();

                            // A matter is updated only when the metadata exists and at least one
                            // of Box or Filing is non-empty. Both fields are then copied, so Box
                            // "B12" with an empty Filing sets Box to "B12" and Filling to empty,
                            // and adds only "B12" to the search parts.
                            if (fmd != null && (!string.IsNullOrEmpty(fmd.Box) || !string.IsNullOrEmpty(fmd.Filing)))
                            {
                                indexedMatter.Box = fmd.Box;
                                indexedMatter.Filling = fmd.Filing;
                                // Existing search parts are kept, or a new list is started when
                                // there are none.
                                var list = indexedMatter.SearchParts != null ? indexedMatter.SearchParts.ToList() : new System.Collections.Generic.List<string>();
                                if (!string.IsNullOrEmpty(indexedMatter.Box)) list.Add(indexedMatter.Box);
                                if (!string.IsNullOrEmpty(indexedMatter.Filling)) list.Add(indexedMatter.Filling);
                                indexedMatter.SearchParts = list.ToArray();
                                
                                status = indexedMatter.Save();
                            }
                        }
                        // status changes here only through Save, so this stops at the first failed
                        // save and returns its status.
                        if (status != Status.Success) return status;
                    }
                }
            }

            return status;
        }

        private Logger Log 
        {
            get 
            {
                // Created on first read and then cached in m_logger. The logger name is not the
                // class name.
                if (m_logger == null) m_logger = OBVATO.Utilities.Logging.Logger.GetLogger("OBVATO.Core.DataObjects.IndexedDataSchema_2_1");
                return m_logger;
            }
        }
        private OBVATO.Utilities.Logging.Logger m_logger;
    }
}
