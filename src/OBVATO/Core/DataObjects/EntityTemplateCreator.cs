using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class EntityTemplateCreator : Singleton<EntityTemplateCreator>, IBusinessObjectCreator<EntityTemplate>
    {
        /// <summary>
        /// Loads the object of this id; null when it does not load.
        /// </summary>
        public EntityTemplate Create(int id, Context context = null)
        {
            var bo = new EntityTemplate(id, context);

            if (bo.Load() != Status.Success)
                return null;

            return bo;
        }

        public EntityTemplate Create(JCAttributeCollection attributes, Context context = null)
        {
            return new EntityTemplate(attributes, context);
        }
    }
}
