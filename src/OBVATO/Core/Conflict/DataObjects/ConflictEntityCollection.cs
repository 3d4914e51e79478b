/*
 * Lists ConflictEntity objects: new items come from the shared ConflictEntityCreator, and reads go
 * through a DAConflictEntity on the context's storage.
 */
using System;
using OBVATO.Core.Conflict.DataAccess;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;

namespace OBVATO.Core.Conflict.DataObjects
{
    public class ConflictEntityCollection : BusinessObjectCollection<ConflictEntity>
    {
        public ConflictEntityCollection(Context context = null) : base(context)
        {
        }

        /// <summary>
        /// Always the one Singleton instance, shared by every entity collection.
        /// </summary>
        protected override IBusinessObjectCreator<ConflictEntity> InstanceCreator
        {
            get { return Singleton<ConflictEntityCreator>.Instance; }
        }

        /// <summary>
        /// No per-item setup: each entity stays as its creator returned it.
        /// </summary>
        protected override void InitializeInstance(ConflictEntity instance)
        {
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DAConflictEntity(Context.Storage);
        }
    }
}
