/*
 * Lists general ledger entries and hides trust entries by default: AddDefaultWhere appends a
 * filter on the transaction type after the where clause the base class writes. The flag is read
 * when that clause is built, so IncludeTrustTransaction must be set before the collection runs its
 * query.
 */
using System;
using System.Linq;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Entries of the general ledger; those of the trust ledger only when IncludeTrustTransaction.
    /// </summary>
    public class GLTransactionCollection : BusinessObjectCollection<GLTransaction>
    {
        /// <summary>
        /// The three trust types left out by default, as ints for the SQL parameter list.
        /// </summary>
        private static readonly int[] s_TrustTypes = { (int)GLTransactionType.Trust_Advance, (int)GLTransactionType.Trust_Withdraw, (int)GLTransactionType.Trust_Deposit };

        public GLTransactionCollection(Context context = null) : base(context)
        {
        }

        public GLTransactionCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        /// <summary>
        /// The trust entries are read too.
        /// </summary>
        public bool IncludeTrustTransaction { get; set; }

        protected override IBusinessObjectCreator<GLTransaction> InstanceCreator
        {
            get { return Singleton<GLTransactionCreator>.Instance; }
        }

        protected override void InitializeInstance(GLTransaction instance)
        {
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DAGLTransaction(Context.Storage);
        }

        /// <summary>
        /// Leaves the trust entries out unless IncludeTrustTransaction.
        /// </summary>
        protected override void AddDefaultWhere(QueryBuilder queryBuilder)
        {
            base.AddDefaultWhere(queryBuilder);
            if (IncludeTrustTransaction)
                return;

            // AND or WHERE is picked from the two cases in which a clause is taken to exist
            // already, a Deleted column or a parent filter; keep this in step with
            // base.AddDefaultWhere.
            bool hasWhere = HasColumn(TrackingAttributes.Deleted) || (Parent != null && ParentIdAttribute != null);
            queryBuilder += hasWhere ? "AND" : "WHERE";
            // COALESCE turns a null type into 0, so entries with no type are kept unless 0 is a
            // trust value; a bare NULL NOT IN (...) is never true in SQL and would drop them.
            queryBuilder += "COALESCE(" + ColumnName(GLTransactionAttributes.TransTypeId) + ", 0) NOT IN " + queryBuilder.FormatParam(s_TrustTypes, true);
        }
    }
}
