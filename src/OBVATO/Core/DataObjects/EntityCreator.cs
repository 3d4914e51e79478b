using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class EntityCreator : Singleton<EntityCreator>, IBusinessObjectCreator<Entity>
    {
        /// <summary>
        /// Loads the object of this id; null when it does not load.
        /// </summary>
        public Entity Create(int id, Context context = null)
        {
            var bo = new Entity(id, context);

            if (bo.Load() != Status.Success)
                return null;

            return bo;
        }

        public Entity Create(JCAttributeCollection attributes, Context context = null)
        {
            return new Entity(attributes, context);
        }
    }
}
