using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The postings of reconciliations; under a reconciliation, its postings.
    /// </summary>
    public class GLConciliationPostingCollection : BusinessObjectCollection<GLConciliationPosting>
    {
        public GLConciliationPostingCollection(Context context = null) : base(context)
        {
        }

        public GLConciliationPostingCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        protected override IBusinessObjectCreator<GLConciliationPosting> InstanceCreator
        {
            get { return Singleton<GLConciliationPostingCreator>.Instance; }
        }

        /// <summary>
        /// An item read under its parent refers to it without reading it again.
        /// </summary>
        protected override void InitializeInstance(GLConciliationPosting instance)
        {
            if (Parent is GLConciliation)
                instance.ConciliationRef = (GLConciliation)Parent;
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DAGLConciliationPosting(Context.Storage);
        }
    }
}
