using OBVATO.Core.Serialization;

namespace OBVATO.Core.MultiEntities
{
    /// <summary>
    /// The creation of an account for an e-mail address, and the action to run once it is registered.
    /// </summary>
    public class CreateAccountAction : BaseAction
    {
        public string Email { get; set; }
        public string PostRegisterActionKey { get; set; }
    }

    public class CreateAccountActionFactory : SerializableObjectFactoryRegister<CreateAccountAction>
    {
        public CreateAccountActionFactory() : base(() => new CreateAccountAction())
        {
        }
    }
}
