/*
 * Serves ProductUpdate objects to the collection base. It gives the base the ProductUpdateCreator
 * singleton, a DAProductUpdate over the context's storage, and the tracker link for each instance.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Licensing.DataAccess;

namespace OBVATO.Core.Licensing.DataObjects
{
    public class ProductUpdateCollection : BusinessObjectCollection<ProductUpdate>
    {
        public ProductUpdateCollection(Context context = null)
            : base(context)
        {
        }

        public ProductUpdateCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        protected override IBusinessObjectCreator<ProductUpdate> InstanceCreator
        {
            get { return ProductUpdateCreator.Instance; }
        }

        internal override DataAccessBase CreateDAInstance()
        {
            // Context.Storage is read on every call, so each data access object uses the storage
            // of the collection's context at that moment.
            return new DAProductUpdate(Context.Storage);
        }

        protected override void InitializeInstance(ProductUpdate instance)
        {
            // A new item is tracked with the collection.
            instance.Tracker.ParentTracker = Tracker;
        }
    }
}
