using System;
using OBVATO.Core.DataAccess;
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
