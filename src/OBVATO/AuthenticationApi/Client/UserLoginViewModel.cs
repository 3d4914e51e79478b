/*
 * Holds one user's login state: name and code, an enabled flag and a password-expired flag, and
 * optional last login and password change times. It also holds aliases and a flag for being
 * connected as support. The constructor sets nothing, so flags start false.
 */
using System;
using System.Collections.Generic;

namespace OBVATO.AuthenticationApi.Client
{
    public class UserLoginViewModel
    {
        public string UserName { get; set; }
        public string UserCode { get; set; }
        public bool IsEnabled { get; set; }
        public DateTime? LastLogin { get; set; }
        public DateTime? LastPasswordChange { get; set; }
        public bool PwdIsExpired { get; set; }
        public IEnumerable<string> Aliases { get; set; }
        public bool ConnectedAsSupport { get; set; }

        public UserLoginViewModel() { }
    }
}
