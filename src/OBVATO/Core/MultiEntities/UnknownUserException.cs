using System;

namespace OBVATO.Core.MultiEntities
{
    /// <summary>
    /// The login matches no user of the hub; the message is the one given (a login or a text), or a default one.
    /// </summary>
    [Serializable]
    public class UnknownUserException : Exception
    {
        public UnknownUserException()
            : this("No user has this login.")
        {
        }

        public UnknownUserException(string message) : base(message)
        {
        }
    }
}
