/*
 * Lists ConflictClient objects, taking each new item from the shared ConflictClientCreator and
 * reading through a DAConflictClient on the context's storage.
 */
using System;
using OBVATO.Core.Conflict.DataAccess;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;

namespace OBVATO.Core.Conflict.DataObjects
{
    public class ConflictClientCollection : BusinessObjectCollection<ConflictClient>
    {
        public ConflictClientCollection(Context context = null) : base(context)
        {
        }

        protected override IBusinessObjectCreator<ConflictClient> InstanceCreator
        {
            get { return Singleton<ConflictClientCreator>.Instance; }
        }

        /// <summary>
        /// Left empty, so items reach the collection exactly as the creator made them.
        /// </summary>
        protected override void InitializeInstance(ConflictClient instance)
        {
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DAConflictClient(Context.Storage);
        }
    }
}
