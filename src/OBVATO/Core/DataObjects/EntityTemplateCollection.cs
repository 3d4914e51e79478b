/*
 * Holds entity templates, created through EntityTemplateCreator and stored with DAEntityTemplate.
 * Even when the collection is built under a parent, items take nothing from it.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The entity templates.
    /// </summary>
    public class EntityTemplateCollection : BusinessObjectCollection<EntityTemplate>
    {
        public EntityTemplateCollection(Context context = null)
            : base(context)
        {
        }

        public EntityTemplateCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        protected override void InitializeInstance(EntityTemplate instance)
        {
            // The items stand alone: nothing is taken from a parent.
        }

        protected override IBusinessObjectCreator<EntityTemplate> InstanceCreator
        {
            // The creator is taken from its own Instance member rather than through Singleton<>.
            get { return EntityTemplateCreator.Instance; }
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DAEntityTemplate(Context.Storage);
        }
    }
}
