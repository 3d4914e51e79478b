/*
 * Lists ConflictMatterActor rows: the shared ConflictMatterActorCreator makes each item,
 * InitializeInstance leaves it unchanged, and data is read through a DAConflictMatterActor on the
 * context's storage.
 */
using System;
using OBVATO.Core.Conflict.DataAccess;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;

namespace OBVATO.Core.Conflict.DataObjects
{
    public class ConflictMatterActorCollection : BusinessObjectCollection<ConflictMatterActor>
    {
        public ConflictMatterActorCollection(Context context = null) : base(context)
        {
        }

        protected override IBusinessObjectCreator<ConflictMatterActor> InstanceCreator
        {
            get { return Singleton<ConflictMatterActorCreator>.Instance; }
        }

        protected override void InitializeInstance(ConflictMatterActor instance)
        {
        }

        /// <summary>
        /// Builds a new one on each call, the same type that ConflictMatterActor.GetDAInstance
        /// returns.
        /// </summary>
        internal override DataAccessBase CreateDAInstance()
        {
            return new DAConflictMatterActor(Context.Storage);
        }
    }
}
