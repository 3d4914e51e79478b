using OBVATO.Core.Serialization;

namespace OBVATO.Core.MultiEntities
{
    /// <summary>
    /// The change of an entity's owner to the user who registers.
    /// </summary>
    public class ChangeOwnerAction : BaseAction
    {
        public string EntityKey { get; set; }
    }

    public class ChangeOwnerActionFactory : SerializableObjectFactoryRegister<ChangeOwnerAction>
    {
        public ChangeOwnerActionFactory() : base(() => new ChangeOwnerAction())
        {
        }
    }
}
