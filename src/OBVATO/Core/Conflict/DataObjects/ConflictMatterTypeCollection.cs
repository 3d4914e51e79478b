/*
 * Holds ConflictMatterType items for the base collection, which gets new items from the shared
 * ConflictMatterTypeCreator and its storage access from a new DAConflictMatterType.
 */
using System;
using OBVATO.Core.Conflict.DataAccess;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;

namespace OBVATO.Core.Conflict.DataObjects
{
    public class ConflictMatterTypeCollection : BusinessObjectCollection<ConflictMatterType>
    {
        public ConflictMatterTypeCollection(Context context = null) : base(context)
        {
        }

        protected override IBusinessObjectCreator<ConflictMatterType> InstanceCreator
        {
            get { return Singleton<ConflictMatterTypeCreator>.Instance; }
        }

        /// <summary>
        /// Left empty, so items get no extra setup after the creator makes them.
        /// </summary>
        protected override void InitializeInstance(ConflictMatterType instance)
        {
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DAConflictMatterType(Context.Storage);
        }
    }
}
