/*
 * Loads taxes through DATax, each built by TaxCreator, either on their own or tied to a parent
 * object through the parent id attribute; loaded taxes are left as read, since InitializeInstance
 * adds nothing.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Sales taxes.
    /// </summary>
    public class TaxCollection : BusinessObjectCollection<Tax>
    {
        public TaxCollection(Context context = null) : base(context)
        {
        }

        public TaxCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        protected override IBusinessObjectCreator<Tax> InstanceCreator
        {
            get { return Singleton<TaxCreator>.Instance; }
        }

        protected override void InitializeInstance(Tax instance)
        {
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DATax(Context.Storage);
        }
    }
}
