using System;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The check of another system that a login is tied to (UserLogin.ExternalValidation names
    /// the class): Item1 tells whether that system accepts the login, Item2 the message to show
    /// when it refuses.
    /// </summary>
    public interface IExternalUserValidation
    {
        Tuple<bool, string> IsUserValid(UserLogin login);
    }
}
