using OBVATO.Core.Serialization;

namespace OBVATO.Core.MultiEntities
{
    /// <summary>
    /// The change of a user name, confirmed in two steps (the first sends the e-mail of the second), in the current entity only or in all.
    /// </summary>
    public class ChangeUserNameAction : BaseAction
    {
        public string CurrentUserName { get; set; }
        public string NewUserName { get; set; }
        public bool ChangeInCurrentEntityOnly { get; set; }
        public bool IsFirstStep { get; set; }
        public string ChangeUserNameUrl { get; set; }
        public string EntityKey { get; set; }
    }

    public class ChangeUserNameActionFactory : SerializableObjectFactoryRegister<ChangeUserNameAction>
    {
        public ChangeUserNameActionFactory() : base(() => new ChangeUserNameAction())
        {
        }
    }
}
