/*
 * A password reset action that carries only the user's id, plus a factory whose base receives a
 * delegate that builds an empty instance.
 */
using OBVATO.Core.Serialization;

namespace OBVATO.Core.MultiEntities
{
    /// <summary>
    /// The reset of a user's password.
    /// </summary>
    public class ResetPasswordAction : BaseAction
    {
        public int UserId { get; set; }
    }

    public class ResetPasswordActionFactory : SerializableObjectFactoryRegister<ResetPasswordAction>
    {
        public ResetPasswordActionFactory() : base(() => new ResetPasswordAction())
        {
        }
    }
}
