/*
 * Holds the general ledger accounts, built by the shared GLAccountCreator (not the cached one) and
 * read through a DAGLAccount on the context's storage. The second constructor links the collection
 * to a parent through the given attribute.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Accounts of the general ledger.
    /// </summary>
    public class GLAccountCollection : BusinessObjectCollection<GLAccount>
    {
        public GLAccountCollection(Context context = null) : base(context)
        {
        }

        public GLAccountCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        protected override IBusinessObjectCreator<GLAccount> InstanceCreator
        {
            get { return Singleton<GLAccountCreator>.Instance; }
        }

        /// <summary>
        /// Accounts take no id from the parent, so nothing is set here.
        /// </summary>
        protected override void InitializeInstance(GLAccount instance)
        {
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DAGLAccount(Context.Storage);
        }
    }
}
