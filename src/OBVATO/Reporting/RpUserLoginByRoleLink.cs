/*
 * Turns one role link into a report row with the login's actor display name and id and the role's
 * name. The name is empty when the login has no actor.
 */
using OBVATO.Core.DataObjects;

namespace OBVATO.Reporting
{

      public class RpUserLoginByRoleLink
      {
            public string UserLoginName { get; set; }

            public int UserLoginId { get; set; }

            public string RoleName { get; set; }

            public int RoleId { get; set; }

            public RpUserLoginByRoleLink(RoleLink role)
            {
                  UserLoginName = role.UserLogin.Actor != null ? role.UserLogin.Actor.DisplayName : string.Empty;
                  UserLoginId = role.UserLogin.Id;
                  RoleName = role.Role.Name.Value;
                  RoleId = role.Id;
            }
      }
}
