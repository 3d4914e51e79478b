/*
 * Holds AttributionLog objects. They are made by the shared AttributionLogCreator and read or
 * written through a DAAttributionLog on the context's storage. The items get no setup from the
 * collection.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class AttributionLogCollection : BusinessObjectCollection<AttributionLog>
    {
        public AttributionLogCollection(Context context = null) : base(context)
        {
        }

        protected override IBusinessObjectCreator<AttributionLog> InstanceCreator
        {
            get { return Singleton<AttributionLogCreator>.Instance; }
        }

        protected override void InitializeInstance(AttributionLog instance)
        {
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DAAttributionLog(Context.Storage);
        }
    }
}
