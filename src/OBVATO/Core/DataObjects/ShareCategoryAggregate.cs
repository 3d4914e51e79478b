using OBVATO.Core.DataAccess;
using OBVATO.Core.Filter;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Read-only totals of one share category (DAShareCategoryAggregate): the consideration per
    /// share credited less that debited on its accounts, or its own value per share when no
    /// transaction touches it.
    /// </summary>
    public class ShareCategoryAggregate : AggregateObject
    {
        public ShareCategoryAggregate(Context context) : base(context) { }

        /// <summary>
        /// Reads the totals of the share category of that id.
        /// </summary>
        public Status Load(int shareCategoryId)
        {
            return Load(new Criterion(CorporateEntities.ShareCategory, StandardAttributes.Id, shareCategoryId));
        }

        public int ShareCategoryId => Attributes[ShareCategoryAggregateAttributes.ShareCategoryId].CastTo<int>();
        public decimal? SumAmountPerAction => Attributes[ShareCategoryAggregateAttributes.SumAmountPerAction].CastTo<decimal?>();

        protected override DataAccessAggregation GetDAInstance()
        {
            return new DAShareCategoryAggregate(Context.Storage);
        }
    }
}
