/*
 * Lists ConflictMatter objects. New items come from the shared ConflictMatterCreator and get no
 * further setup, because InitializeInstance is empty. Data is read through a DAConflictMatter
 * built on the context's storage.
 */
using System;
using OBVATO.Core.Conflict.DataAccess;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;

namespace OBVATO.Core.Conflict.DataObjects
{
    public class ConflictMatterCollection : BusinessObjectCollection<ConflictMatter>
    {
        public ConflictMatterCollection(Context context = null) : base(context)
        {
        }

        protected override IBusinessObjectCreator<ConflictMatter> InstanceCreator
        {
            get { return Singleton<ConflictMatterCreator>.Instance; }
        }

        protected override void InitializeInstance(ConflictMatter instance)
        {
        }

        /// <summary>
        /// Builds a new DAConflictMatter on each call.
        /// </summary>
        internal override DataAccessBase CreateDAInstance()
        {
            return new DAConflictMatter(Context.Storage);
        }
    }
}
