/*
 * Lists external mandates, usually those of one matter. Items are made through the
 * ExternalMandateCreator singleton, and storage access uses a DAExternalMandate on the context's
 * storage.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class ExternalMandateCollection : BusinessObjectCollection<ExternalMandate>
    {
        public ExternalMandateCollection(Context context = null) : base(context)
        {
        }

        public ExternalMandateCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        protected override IBusinessObjectCreator<ExternalMandate> InstanceCreator
        {
            get { return Singleton<ExternalMandateCreator>.Instance; }
        }

        protected override void InitializeInstance(ExternalMandate instance)
        {
            // Only a Matter parent stamps its id. Under another parent, or none, MatterId stays as
            // it was. For example, a collection built for matter 12 sets MatterId 12 on each item
            // it initializes.
            if (Parent is Matter)
                instance.MatterId = Parent.Id;
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DAExternalMandate(Context.Storage);
        }
    }
}
