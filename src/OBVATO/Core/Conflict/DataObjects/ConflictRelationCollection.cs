/*
 * Holds ConflictRelation items for the base collection. New items come from the shared
 * ConflictRelationCreator, and storage access comes from a new DAConflictRelation on the Context's
 * storage.
 */
using System;
using OBVATO.Core.Conflict.DataAccess;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;

namespace OBVATO.Core.Conflict.DataObjects
{
    public class ConflictRelationCollection : BusinessObjectCollection<ConflictRelation>
    {
        public ConflictRelationCollection(Context context = null) : base(context)
        {
        }

        protected override IBusinessObjectCreator<ConflictRelation> InstanceCreator
        {
            get { return Singleton<ConflictRelationCreator>.Instance; }
        }

        /// <summary>
        /// Empty, so items get no extra setup once created.
        /// </summary>
        protected override void InitializeInstance(ConflictRelation instance)
        {
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DAConflictRelation(Context.Storage);
        }
    }
}
