using OBVATO.Core.Serialization;

namespace OBVATO.Core.MultiEntities
{
    /// <summary>
    /// The activation of a new account: the user to enable, then the entity activation to run (its configuration name and the page to go to).
    /// </summary>
    public class AccountActivationAction : BaseAction
    {
        public int UserId { get; set; }
        public string EntityActivationConfigName { get; set; }
        public string EntityActivationURL { get; set; }
    }

    public class AccountActivationActionFactory : SerializableObjectFactoryRegister<AccountActivationAction>
    {
        public AccountActivationActionFactory() : base(() => new AccountActivationAction())
        {
        }
    }
}
