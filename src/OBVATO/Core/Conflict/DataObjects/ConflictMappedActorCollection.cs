/*
 * Lists ConflictMappedActor pairs: the base collection takes new items from the shared
 * ConflictMappedActorCreator and reads through a DAConflictMappedActor built on the context's
 * storage.
 */
using System;
using OBVATO.Core.Conflict.DataAccess;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;

namespace OBVATO.Core.Conflict.DataObjects
{
    public class ConflictMappedActorCollection : BusinessObjectCollection<ConflictMappedActor>
    {
        public ConflictMappedActorCollection(Context context = null) : base(context)
        {
        }

        protected override IBusinessObjectCreator<ConflictMappedActor> InstanceCreator
        {
            get { return Singleton<ConflictMappedActorCreator>.Instance; }
        }

        /// <summary>
        /// Does nothing, so no pair gets any setup after the creator returns it.
        /// </summary>
        protected override void InitializeInstance(ConflictMappedActor instance)
        {
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DAConflictMappedActor(Context.Storage);
        }
    }
}
