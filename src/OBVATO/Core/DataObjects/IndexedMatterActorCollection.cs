using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Index rows of the actors of matters (one row per actor and matter).
    /// </summary>
    public class IndexedMatterActorCollection : BusinessObjectCollection<IndexedMatterActor>
    {
        public IndexedMatterActorCollection(Context context = null) : base(context)
        {
        }

        public IndexedMatterActorCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        protected override IBusinessObjectCreator<IndexedMatterActor> InstanceCreator
        {
            get { return Singleton<IndexedMatterActorCreator>.Instance; }
        }

        /// <summary>
        /// A row read under a matter belongs to it.
        /// </summary>
        protected override void InitializeInstance(IndexedMatterActor instance)
        {
            if (Parent is Matter)
                instance.MatterId = Parent.Id;
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DAIndexedMatterActor(Context.Storage);
        }
    }
}
