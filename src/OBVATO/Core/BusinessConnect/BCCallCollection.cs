using System;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;

namespace OBVATO.Core.BusinessConnect
{
    /// <summary>
    /// Calls of the phone service, loaded under a parent record by its id attribute.
    /// </summary>
    public class BCCallCollection : BusinessObjectCollection<BCCall>
    {
        public BCCallCollection(Context context = null)
            : base(context)
        {
        }

        public BCCallCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        /// <summary>
        /// A call added under a matter is linked to it.
        /// </summary>
        protected override void InitializeInstance(BCCall instance)
        {
            if (Parent is Matter)
                instance.MatterId = Parent.Id;
        }

        protected override IBusinessObjectCreator<BCCall> InstanceCreator
        {
            get { return BCCallCreator.Instance; }
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DABCCall(Context.Storage);
        }
    }
}
