/*
 * Lists ExternalJaltetroDoc items. The ExternalJaltetroDocCreator singleton builds every item, and
 * each request for data access gets a fresh DAExternalJaltetroDoc on the context's storage.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class ExternalJaltetroDocCollection : BusinessObjectCollection<ExternalJaltetroDoc>
    {
        public ExternalJaltetroDocCollection(Context context = null) : base(context)
        {
        }

        public ExternalJaltetroDocCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        protected override IBusinessObjectCreator<ExternalJaltetroDoc> InstanceCreator
        {
            get { return Singleton<ExternalJaltetroDocCreator>.Instance; }
        }

        /// <summary>
        /// Empty: items take no id from the parent, whichever parent the collection was built with,
        /// so any link must already be in their attributes.
        /// </summary>
        protected override void InitializeInstance(ExternalJaltetroDoc instance)
        {
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DAExternalJaltetroDoc(Context.Storage);
        }
    }
}
