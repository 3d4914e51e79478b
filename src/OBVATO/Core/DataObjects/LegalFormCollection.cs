/*
 * Makes LegalForm available to the generic BusinessObjectCollection. Items come from the
 * LegalFormCreator singleton and are read through a DALegalForm on the context's storage. The
 * parent constructor forwards its arguments unchanged, and there is no per-item setup.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class LegalFormCollection : BusinessObjectCollection<LegalForm>
    {
        public LegalFormCollection(Context context = null) : base(context)
        {
        }

        public LegalFormCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        protected override IBusinessObjectCreator<LegalForm> InstanceCreator
        {
            get { return Singleton<LegalFormCreator>.Instance; }
        }

        /// <summary>
        /// An item read by the collection carries its own values only.
        /// </summary>
        protected override void InitializeInstance(LegalForm instance)
        {
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DALegalForm(Context.Storage);
        }
    }
}
