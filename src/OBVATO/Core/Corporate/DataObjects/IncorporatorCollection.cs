/*
 * Holds incorporators read through DAIncorporator and built by the IncorporatorCreator singleton.
 * Both constructors add an ascending sort on Rank before any load, so the collection always reads
 * in rank order. NextRank gives the rank for the next incorporator to add. Items loaded under a
 * CorporationInfo parent point at it directly.
 */
using System;
using System.Linq;
using OBVATO.Core.Filter;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;

namespace OBVATO.Core.Corporate.DataObjects
{
    public class IncorporatorCollection : BusinessObjectCollection<Incorporator>
    {
        public IncorporatorCollection(Context context = null) : base(context)
        {
            // The same sort is added in both constructors, so the order holds however the
            // collection is built.
            SortDescriptor.Add(CorporateEntities.Incorporator, IncorporatorAttributes.Rank, SortOrder.Ascending);
        }

        public IncorporatorCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
            SortDescriptor.Add(CorporateEntities.Incorporator, IncorporatorAttributes.Rank, SortOrder.Ascending);
        }

        /// <summary>
        /// The rank that an incorporator added last takes.
        /// </summary>
        public int NextRank()
        {
            // The next rank is one past the highest held, not Count + 1, so gaps are kept: ranks
            // 1, 2 and 5 give 6. An empty collection starts at 1.
            return Count == 0 ? 1 : this.Max(x => x.Rank) + 1;
        }

        protected override IBusinessObjectCreator<Incorporator> InstanceCreator
        {
            get { return Singleton<IncorporatorCreator>.Instance; }
        }

        /// <summary>
        /// An incorporator read under its corporation refers to it without reading it again.
        /// </summary>
        protected override void InitializeInstance(Incorporator instance)
        {
            if (Parent is CorporationInfo)
                instance.Corporate = (CorporationInfo)Parent;
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DAIncorporator(Context.Storage);
        }
    }
}
