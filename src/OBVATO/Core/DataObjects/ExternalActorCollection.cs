/*
 * Lists ExternalActor items. Each item is made through the shared ExternalActorCreator singleton,
 * and storage access goes through a new DAExternalActor on the context's storage.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class ExternalActorCollection : BusinessObjectCollection<ExternalActor>
    {
        public ExternalActorCollection(Context context = null) : base(context)
        {
        }

        public ExternalActorCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        protected override IBusinessObjectCreator<ExternalActor> InstanceCreator
        {
            get { return Singleton<ExternalActorCreator>.Instance; }
        }

        /// <summary>
        /// Empty, so no parent value is written into an item; an actor added under any parent keeps
        /// the attributes it was given.
        /// </summary>
        protected override void InitializeInstance(ExternalActor instance)
        {
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DAExternalActor(Context.Storage);
        }
    }
}
