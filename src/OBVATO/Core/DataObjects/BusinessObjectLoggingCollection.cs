/*
 * Holds BusinessObjectLogging entries, made by the shared BusinessObjectLoggingCreator and stored
 * through a DABusinessObjectLogging. The collection can be read on its own or under a parent, and
 * it gives its items no values.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class BusinessObjectLoggingCollection : BusinessObjectCollection<BusinessObjectLogging>
    {
        public BusinessObjectLoggingCollection(Context context = null) : base(context)
        {
        }

        /// <summary>
        /// Under a parent, parentIdAttribute links the items to it. Unlike the detail collection,
        /// no item value is set from the parent here.
        /// </summary>
        public BusinessObjectLoggingCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        protected override IBusinessObjectCreator<BusinessObjectLogging> InstanceCreator
        {
            get { return Singleton<BusinessObjectLoggingCreator>.Instance; }
        }

        protected override void InitializeInstance(BusinessObjectLogging instance)
        {
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DABusinessObjectLogging(Context.Storage);
        }
    }
}
