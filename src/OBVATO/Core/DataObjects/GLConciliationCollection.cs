/*
 * Holds GLConciliation objects built by the shared GLConciliationCreator and read through a
 * DAGLConciliation on the context's storage. The second constructor links the collection to a
 * parent object through the given parent-id attribute.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Bank reconciliations.
    /// </summary>
    public class GLConciliationCollection : BusinessObjectCollection<GLConciliation>
    {
        public GLConciliationCollection(Context context = null) : base(context)
        {
        }

        public GLConciliationCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        protected override IBusinessObjectCreator<GLConciliation> InstanceCreator
        {
            get { return Singleton<GLConciliationCreator>.Instance; }
        }

        /// <summary>
        /// Reconciliations take no id from the collection's parent; nothing is set on an instance.
        /// </summary>
        protected override void InitializeInstance(GLConciliation instance)
        {
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DAGLConciliation(Context.Storage);
        }
    }
}
