/*
 * A mutable holder pairing a user session with a timer, an active flag and an error message.
 */
using System.Threading;

using OBVATO.Core.DataObjects;

namespace OBVATO.Licensing
{
	public class LoginCurrentState
    {
		public bool IsActive { get; set; }
		public Timer MyTimer { get; set; }
		public UserSession MySession { get; set; }
		public string Error { get; set; }

		public LoginCurrentState()
        {
        }
    }
}
