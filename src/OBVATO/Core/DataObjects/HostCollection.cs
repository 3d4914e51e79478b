using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The hosts (database servers) of the multi-entities database.
    /// </summary>
    public class HostCollection : BusinessObjectCollection<Host>
    {
        public HostCollection(Context context = null)
            : base(context)
        {
        }

        public HostCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        protected override void InitializeInstance(Host instance)
        {
            // The items stand alone: nothing is taken from a parent.
        }

        protected override IBusinessObjectCreator<Host> InstanceCreator
        {
            get { return HostCreator.Instance; }
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DAHost(Context.Storage);
        }
    }
}
