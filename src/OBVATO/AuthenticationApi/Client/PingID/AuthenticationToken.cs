/*
 * Plain settable data object for one authentication token. It holds the id, token scheme URI,
 * status and reason, the username and a list of User objects. It also holds the device id, client
 * context, push title and body, and two flags.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace OBVATO.AuthenticationApi.Client.PingID
{
    public class AuthenticationToken
    {
        public string Id { get; set; }
        public string TokenSchemeUri { get; set; }
        /// <summary>
        /// This is a plain string, so the type does not limit it to the AuthenticationStatus
        /// constants.
        /// </summary>
        public string Status { get; set; }
        public string StatusReason { get; set; }
        public string Username { get; set; }
        public List<User> Users { get; set; }
        public string DeviceId { get; set; }
        public string ClientContext { get; set; }
        public bool UserApprovalRequired { get; set; }
        public string PushMessageTitle { get; set; }
        public string PushMessageBody { get; set; }
        public bool WebUserSelection { get; set; }
    }
}
