/*
 * An exception whose Message names the old and new login when both are set, and is otherwise the
 * plain message, which defaults to "User login changed".
 */
using System;

namespace OBVATO.Core.Exceptions
{
    [Serializable]
    public class UserLoginChangedException : Exception
    {
        public UserLoginChangedException()
            : this("User login changed")
        {
        }

        public UserLoginChangedException(string message)
            : base(message)
        {
        }

        public override string Message
        {
            get
            {
                // Both logins must be non-blank: with X and Y set, the default message reads "User
                // login changed from X to Y".
                if(!string.IsNullOrWhiteSpace(OldUserLogin) && !string.IsNullOrWhiteSpace(NewUserLogin))
                    return string.Format("{0} from {1} to {2}", base.Message, OldUserLogin, NewUserLogin);

                return base.Message;
            }
        }

        public string OldUserLogin
        {
            get;
            set;
        }

        public string NewUserLogin
        {
            get;
            set;
        }
    }
}
