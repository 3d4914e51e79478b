using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Builds the actor of the kind its type names: a PhysicalActor for ActorType.Physical, a
    /// MoralActor for every other type.
    /// </summary>
    public class ActorCreator : Singleton<ActorCreator>, IBusinessObjectCreator<Actor>, IBusinessObjectCreator
    {
        /// <summary>
        /// The actor read by id; null when it cannot be read.
        /// </summary>
        public Actor Create(int id, Context context)
        {
            JCAttributeCollection attributes = new JCAttributeCollection();
            attributes[StandardAttributes.Id] = id;
            Actor actor = new PhysicalActor(attributes, context);
            return actor.Load() == Status.Success ? Create(actor.Attributes, context) : null;
        }

        public Actor Create(JCAttributeCollection attributes, Context context)
        {
            if (Convert.ToInt32(attributes[ActorAttributes.Type]) == (int)ActorType.Physical)
                return new PhysicalActor(attributes, context);
            return new MoralActor(attributes, context);
        }

        BusinessObject IBusinessObjectCreator.Create(int id, Context context)
        {
            return Create(id, context);
        }

        BusinessObject IBusinessObjectCreator.Create(JCAttributeCollection attributes, Context context)
        {
            return Create(attributes, context);
        }
    }
}
