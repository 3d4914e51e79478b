using System.Collections.ObjectModel;
using System.Linq;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The totals of several share categories (ShareCategoryCollection.LoadAggregates), one a category.
    /// </summary>
    public class ShareCategoryAggregateCollection : Collection<ShareCategoryAggregate>
    {
        /// <summary>
        /// The totals of that share category; null when they were not read.
        /// </summary>
        public ShareCategoryAggregate Get(int shareCategoryId)
        {
            return this.FirstOrDefault(x => x.ShareCategoryId == shareCategoryId);
        }
    }
}
