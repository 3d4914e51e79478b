/*
 * Connects MatterForm to the generic BusinessObjectCollection through the MatterFormCreator
 * singleton and a DAMatterForm on the context's storage, and sets each item's MatterId from its
 * parent.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class MatterFormCollection : BusinessObjectCollection<MatterForm>
    {
        public MatterFormCollection(Context context = null) : base(context)
        {
        }

        public MatterFormCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        protected override IBusinessObjectCreator<MatterForm> InstanceCreator
        {
            get { return Singleton<MatterFormCreator>.Instance; }
        }

        protected override void InitializeInstance(MatterForm instance)
        {
            // The id is set only when the parent is a Matter; any other parent, or none, leaves
            // MatterId as it is.
            if (Parent is Matter)
                instance.MatterId = Parent.Id;
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DAMatterForm(Context.Storage);
        }
    }
}
