using System;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The entities (firms' databases) of the multi-entities database.
    /// </summary>
    public class EntityCollection : BusinessObjectCollection<Entity>
    {
        public EntityCollection(Context context = null)
            : base(context)
        {
        }

        public EntityCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        protected override void InitializeInstance(Entity instance)
        {
            // The items stand alone: nothing is taken from a parent.
        }

        /// <summary>
        /// When set, the loads keep only the entities the context's profiles have access to, as
        /// for restricted users, whatever the access of the context's user to the entities.
        /// </summary>
        public bool ForceRestricted { get; set; }

        protected override void AppendPermissionQuery(int actionId, QueryBuilder queryBuilder)
        {
            if (!ForceRestricted)
            {
                base.AppendPermissionQuery(actionId, queryBuilder);
                return;
            }

            queryBuilder += queryBuilder.ContainsKeyword("WHERE") ? "AND" : "WHERE";
            PermissionManager.Instance.AppendPermissionQuery(queryBuilder, typeof(Entity), TableName() + "." + ColumnName(StandardAttributes.Id), actionId, Context);
        }

        protected override IBusinessObjectCreator<Entity> InstanceCreator
        {
            get { return EntityCreator.Instance; }
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DAEntity(Context.Storage);
        }
    }
}
