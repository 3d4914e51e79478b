/*
 * Holds NumberExpression items, either standing alone or under a parent whose id the items keep in
 * the given attribute. The base collection makes items through the shared NumberExpressionCreator
 * and reads and writes them through the DANumberExpression that CreateDAInstance returns.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class NumberExpressionCollection : BusinessObjectCollection<NumberExpression>
    {
        public NumberExpressionCollection(Context context = null) : base(context)
        {
        }

        /// <summary>
        /// parentIdAttribute is the item attribute matched against the parent's id;
        /// assignParentTracker is passed through unchanged.
        /// </summary>
        public NumberExpressionCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        protected override IBusinessObjectCreator<NumberExpression> InstanceCreator
        {
            get { return Singleton<NumberExpressionCreator>.Instance; }
        }

        /// <summary>
        /// An item read by the collection carries its own values only.
        /// </summary>
        protected override void InitializeInstance(NumberExpression instance)
        {
        }

        internal override DataAccessBase CreateDAInstance()
        {
            // Each call returns a new data access object on the context's storage.
            return new DANumberExpression(Context.Storage);
        }
    }
}
