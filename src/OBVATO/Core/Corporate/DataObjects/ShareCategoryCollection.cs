using System;
using System.Linq;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;

namespace OBVATO.Core.Corporate.DataObjects
{
    public class ShareCategoryCollection : BusinessObjectCollection<ShareCategory>
    {
        public ShareCategoryCollection(Context context = null) : base(context)
        {
        }

        public ShareCategoryCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        protected override IBusinessObjectCreator<ShareCategory> InstanceCreator
        {
            get { return Singleton<ShareCategoryCreator>.Instance; }
        }

        /// <summary>
        /// An item read under its parent refers to it without reading it again.
        /// </summary>
        protected override void InitializeInstance(ShareCategory instance)
        {
            if (Parent is CorporationInfo)
                instance.Corporation = (CorporationInfo)Parent;
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DAShareCategory(Context.Storage);
        }

        /// <summary>
        /// Reads the totals of each saved share category of the collection (one query a category);
        /// a category whose totals cannot be read is left out.
        /// </summary>
        public ShareCategoryAggregateCollection LoadAggregates()
        {
            ShareCategoryAggregateCollection aggregates = new ShareCategoryAggregateCollection();
            foreach (ShareCategory category in this.Where(x => !x.IsNew))
            {
                ShareCategoryAggregate aggregate = new ShareCategoryAggregate(Context);
                if (aggregate.Load(category.Id) == Status.Success)
                    aggregates.Add(aggregate);
            }
            return aggregates;
        }

        /// <summary>
        /// Gives each share category its totals (null for one that has none in the list).
        /// </summary>
        public void AssignAggregates(ShareCategoryAggregateCollection aggregates)
        {
            foreach (ShareCategory category in this)
                category.Aggregate = aggregates?.Get(category.Id);
        }
    }
}
