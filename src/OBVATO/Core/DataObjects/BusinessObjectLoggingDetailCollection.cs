/*
 * Holds BusinessObjectLoggingDetail items, made by the shared creator and stored through a
 * DABusinessObjectLoggingDetail. When a detail is set up under a BusinessObjectLogging parent, it
 * is linked to that log entry by id.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class BusinessObjectLoggingDetailCollection : BusinessObjectCollection<BusinessObjectLoggingDetail>
    {
        public BusinessObjectLoggingDetailCollection(Context context = null) : base(context)
        {
        }

        public BusinessObjectLoggingDetailCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        protected override IBusinessObjectCreator<BusinessObjectLoggingDetail> InstanceCreator
        {
            get { return Singleton<BusinessObjectLoggingDetailCreator>.Instance; }
        }

        protected override void InitializeInstance(BusinessObjectLoggingDetail instance)
        {
            // Only a BusinessObjectLogging parent sets BusinessObjectLoggingId. Under any other
            // parent, the detail keeps its own link.
            if (Parent is BusinessObjectLogging)
                instance.BusinessObjectLoggingId = Parent.Id;
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DABusinessObjectLoggingDetail(Context.Storage);
        }
    }
}
