/*
 * Collects invoice drafts, either standalone or under a parent given with its id attribute.
 * InvoiceDraftCreator builds each item, and a DAInvoiceDraft on the context storage does the
 * reading.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Invoice drafts.
    /// </summary>
    public class InvoiceDraftCollection : BusinessObjectCollection<InvoiceDraft>
    {
        public InvoiceDraftCollection(Context context = null) : base(context)
        {
        }

        public InvoiceDraftCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        protected override IBusinessObjectCreator<InvoiceDraft> InstanceCreator
        {
            get { return Singleton<InvoiceDraftCreator>.Instance; }
        }

        /// <summary>
        /// An item read under its parent refers to it without reading it again.
        /// </summary>
        protected override void InitializeInstance(InvoiceDraft instance)
        {
            // Only a Matter parent is set, through the MatterRef setter and so through
            // SetObjectProperty, which hands the parent instance to the draft. Under any other
            // parent, MatterRef is left to its lazy reference on MatterId.
            if (Parent is Matter)
                instance.MatterRef = (Matter)Parent;
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DAInvoiceDraft(Context.Storage);
        }
    }
}
