using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The logins waiting for access to an entity.
    /// </summary>
    public class PendingAccessCollection : BusinessObjectCollection<PendingAccess>
    {
        public PendingAccessCollection(Context context = null)
            : base(context)
        {
        }

        public PendingAccessCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        protected override void InitializeInstance(PendingAccess instance)
        {
            // The items stand alone: nothing is taken from a parent.
        }

        protected override IBusinessObjectCreator<PendingAccess> InstanceCreator
        {
            get { return PendingAccessCreator.Instance; }
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DAPendingAccess(Context.Storage);
        }
    }
}
