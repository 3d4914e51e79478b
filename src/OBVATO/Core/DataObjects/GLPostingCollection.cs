using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Postings of the general ledger; under an entry, its lines.
    /// </summary>
    public class GLPostingCollection : BusinessObjectCollection<GLPosting>
    {
        public GLPostingCollection(Context context = null) : base(context)
        {
        }

        public GLPostingCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        /// <summary>
        /// The fake postings (left out of the balances) are read too.
        /// </summary>
        public bool IncludeFakePostings { get; set; }

        protected override IBusinessObjectCreator<GLPosting> InstanceCreator
        {
            get { return Singleton<GLPostingCreator>.Instance; }
        }

        /// <summary>
        /// An item read under its parent refers to it without reading it again.
        /// </summary>
        protected override void InitializeInstance(GLPosting instance)
        {
            if (Parent is GLTransaction)
                instance.TransactionRef = (GLTransaction)Parent;
        }

        /// <summary>
        /// Leaves the fake postings out unless IncludeFakePostings.
        /// </summary>
        protected override void AddDefaultWhere(QueryBuilder queryBuilder)
        {
            base.AddDefaultWhere(queryBuilder);
            if (IncludeFakePostings || !HasColumn(GLPostingAttributes.IsFakePosting))
                return;

            bool hasWhere = HasColumn(TrackingAttributes.Deleted) || (Parent != null && ParentIdAttribute != null);
            queryBuilder += hasWhere ? "AND" : "WHERE";
            queryBuilder += "COALESCE(" + ColumnName(GLPostingAttributes.IsFakePosting) + ", " + queryBuilder.FormatParam(false) + ") = " + queryBuilder.FormatParam(false);
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DAGLPosting(Context.Storage);
        }
    }
}
