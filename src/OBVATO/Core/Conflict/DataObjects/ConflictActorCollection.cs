/*
 * Lists ConflictActor objects. The base collection gets new items from the shared
 * ConflictActorCreator, leaves them as created because InitializeInstance does nothing, and reads
 * through a DAConflictActor on the context's storage.
 */
using System;
using OBVATO.Core.Conflict.DataAccess;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;

namespace OBVATO.Core.Conflict.DataObjects
{
    public class ConflictActorCollection : BusinessObjectCollection<ConflictActor>
    {
        public ConflictActorCollection(Context context = null) : base(context)
        {
        }

        protected override IBusinessObjectCreator<ConflictActor> InstanceCreator
        {
            get { return Singleton<ConflictActorCreator>.Instance; }
        }

        /// <summary>
        /// No per-item setup is done here.
        /// </summary>
        protected override void InitializeInstance(ConflictActor instance)
        {
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DAConflictActor(Context.Storage);
        }
    }
}
