/*
 * Builds the filters of the share categories list over share category index entries: GetAllFilters
 * lists every one available, and Initialize adds the default ones, then runs the base
 * initialization.
 */
using System.Collections.Generic;
using OBVATO.Classes;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.Corporate.DataObjects;
using OBVATO.Core.Filter;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The filters of the share categories list: period of the category, voting, and the categories' classifications.
    /// </summary>
    public class IndexedShareCategoryFilters : FilterCollection
    {
        public const string c_DateKey = "share_category_date";
        public const string c_VotingKey = "share_category_voting";

        public IndexedShareCategoryFilters(Context context) : base(context)
        {
        }

        public override void Initialize(bool loadItems = true)
        {
            // The defaults are added before base.Initialize, and loadItems is passed to both.
            AddRange(GetDefaultFilters(loadItems));
            base.Initialize(loadItems);
        }

        public override IEnumerable<IFilter> GetAllFilters(bool loadItems = false)
        {
            var filters = new List<IFilter>();
            // One date filter reads both the Start and End columns of the category.
            filters.Add(new MultiDateRangeFilter("Date", c_DateKey, IndexedDataEntity.ShareCategory, IndexedShareCategoryAttributes.Start, IndexedShareCategoryAttributes.End));
            // Yes/no filter on the Voting column, which SyncFrom fills from CanVote.
            filters.Add(CreateYesNoFilter(CoreStrings.ShareCategoryCanVote, c_VotingKey, IndexedDataEntity.ShareCategory, IndexedShareCategoryAttributes.Voting, loadItems));
            // Classification filters for the ShareCategory class only.
            filters.AddRange(BTFilter.CreateAllClassificationFilters(new[] { ClassIds.Get(typeof(ShareCategory)) }, IndexedDataEntity.ShareCategory, IndexedShareCategoryAttributes.ClassificationItemIds, IndexedShareCategoryAttributes.ClassificationDefIds, Context, loadItems));
            return filters;
        }
    }
}
