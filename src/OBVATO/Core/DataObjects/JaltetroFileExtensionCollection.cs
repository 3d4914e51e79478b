/*
 * Plugs JaltetroFileExtension into the generic BusinessObjectCollection. The overrides supply the
 * creator singleton that builds items and a DAJaltetroFileExtension bound to the context's storage
 * that reads them, and items get no extra setup. The second constructor hands a parent object, the
 * attribute holding its id and assignParentTracker to the base unchanged.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class JaltetroFileExtensionCollection : BusinessObjectCollection<JaltetroFileExtension>
    {
        public JaltetroFileExtensionCollection(Context context = null) : base(context)
        {
        }

        public JaltetroFileExtensionCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        protected override IBusinessObjectCreator<JaltetroFileExtension> InstanceCreator
        {
            get { return Singleton<JaltetroFileExtensionCreator>.Instance; }
        }

        protected override void InitializeInstance(JaltetroFileExtension instance)
        {
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DAJaltetroFileExtension(Context.Storage);
        }
    }
}
