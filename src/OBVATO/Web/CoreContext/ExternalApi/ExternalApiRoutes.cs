/*
 * Holds the relative route strings for the external user-management API, each a version-1 path
 * under v1/external. Because they are const fields, their values are compiled into callers, so
 * changing one needs those callers rebuilt.
 */
namespace OBVATO.Web.CoreContext.ExternalApi
{
   /// <summary>
   /// Site URL routing for external apis (main api application)
   /// </summary>
   public static class ExternalApiRoutes
   {
      /// <summary>
      /// Each path segment is lowercase words joined by hyphens, matching the constant's name.
      /// </summary>
      public const string c_CreateUser = "v1/external/create-user";
      public const string c_GetUsers = "v1/external/get-users";
      public const string c_DeactivateUser = "v1/external/deactivate-user";
      public const string c_GetUser = "v1/external/get-user";
      public const string c_ChangeUserProfiles = "v1/external/change-user-profiles";
      public const string c_GetProfiles = "v1/external/get-profiles";
      public const string c_ModifyUser = "v1/external/modify-user";
      public const string c_ChangePassword = "v1/external/change-password";
      public const string c_UserExists = "v1/external/user-exists";
      public const string c_ActivateUser = "v1/external/activate-user";
      public const string c_AddUserProfiles = "v1/external/add-user-profiles";
      public const string c_RemoveUserProfiles = "v1/external/remove-user-profiles";
   }
}
