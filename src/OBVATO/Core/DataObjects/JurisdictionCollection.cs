/*
 * Registers Jurisdiction with the generic BusinessObjectCollection. It names the
 * JurisdictionCreator singleton as the item builder and a DAJurisdiction on the context's storage
 * as the reader. Both constructors only forward their arguments, and InitializeInstance leaves
 * each item untouched.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class JurisdictionCollection : BusinessObjectCollection<Jurisdiction>
    {
        public JurisdictionCollection(Context context = null) : base(context)
        {
        }

        public JurisdictionCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        protected override IBusinessObjectCreator<Jurisdiction> InstanceCreator
        {
            get { return Singleton<JurisdictionCreator>.Instance; }
        }

        protected override void InitializeInstance(Jurisdiction instance)
        {
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DAJurisdiction(Context.Storage);
        }
    }
}
