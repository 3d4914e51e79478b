/*
 * Lists ExternalOutlay items. The ExternalOutlayCreator singleton builds each item, and each
 * request for data access gets a new DAExternalOutlay on the context's storage.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class ExternalOutlayCollection : BusinessObjectCollection<ExternalOutlay>
    {
        public ExternalOutlayCollection(Context context = null) : base(context)
        {
        }

        public ExternalOutlayCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        protected override IBusinessObjectCreator<ExternalOutlay> InstanceCreator
        {
            get { return Singleton<ExternalOutlayCreator>.Instance; }
        }

        /// <summary>
        /// No parent link is written into an item here; whatever owner id an outlay has comes from
        /// its own attributes.
        /// </summary>
        protected override void InitializeInstance(ExternalOutlay instance)
        {
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DAExternalOutlay(Context.Storage);
        }
    }
}
