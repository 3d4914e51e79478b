/*
 * Holds Merge rows read through DAMerge and built by the MergeCreator singleton. Loaded under a
 * CorporationInfo parent, each item's Corporation is set to that parent, which is the
 * CorporationId side and not MergedCorporation.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;

namespace OBVATO.Core.Corporate.DataObjects
{
    public class MergeCollection : BusinessObjectCollection<Merge>
    {
        public MergeCollection(Context context = null) : base(context)
        {
        }

        public MergeCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        protected override IBusinessObjectCreator<Merge> InstanceCreator
        {
            get { return Singleton<MergeCreator>.Instance; }
        }

        /// <summary>
        /// An item read under its parent refers to it without reading it again.
        /// </summary>
        protected override void InitializeInstance(Merge instance)
        {
            // Only the Corporation side is filled from the parent; MergedCorporation stays lazy
            // and is read by its own id when asked for.
            if (Parent is CorporationInfo)
                instance.Corporation = (CorporationInfo)Parent;
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DAMerge(Context.Storage);
        }
    }
}
