/*
 * A collection of AccessType objects that builds its items through the AccessTypeCreator singleton
 * and takes its data access from a DAAccessType over the context's storage; it adds nothing beyond
 * those two choices.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class AccessTypeCollection : BusinessObjectCollection<AccessType>
    {
        public AccessTypeCollection(Context context = null) : base(context)
        {
        }

        public AccessTypeCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        /// <summary>
        /// The shared creator instance is returned on every read, so all collections of this kind
        /// build their items the same way.
        /// </summary>
        protected override IBusinessObjectCreator<AccessType> InstanceCreator
        {
            get { return Singleton<AccessTypeCreator>.Instance; }
        }

        /// <summary>
        /// An access type read by the collection carries its own values only.
        /// </summary>
        protected override void InitializeInstance(AccessType instance)
        {
        }

        /// <summary>
        /// A new data access object is made on each call, bound to the Storage of the collection's
        /// current Context.
        /// </summary>
        internal override DataAccessBase CreateDAInstance()
        {
            return new DAAccessType(Context.Storage);
        }
    }
}
