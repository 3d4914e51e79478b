using OBVATO.Core.Serialization;

namespace OBVATO.Core.MultiEntities
{
    /// <summary>
    /// The activation of an entity to run after the user's login, with its configuration name.
    /// </summary>
    public class EntityActivationAction : BaseAction
    {
        public int UserId { get; set; }
        public string ConfigName { get; set; }
    }

    public class EntityActivationActionFactory : SerializableObjectFactoryRegister<EntityActivationAction>
    {
        public EntityActivationActionFactory() : base(() => new EntityActivationAction())
        {
        }
    }
}
