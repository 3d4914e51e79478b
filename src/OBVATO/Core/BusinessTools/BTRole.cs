/*
 * Manages roles: building and finding roles, linking users to roles through RoleLink records, and
 * granting feature permissions, including permission definitions derived from matter-type
 * classifications. Roles with a non-zero SystemId are loaded once into a shared JCCache entry
 * keyed "system_roles". GetBySystemId, GetId, IsSystemRole and HasRole read role ids through that
 * entry, and code that saves a system role or its permissions removes the key so the next read
 * reloads it. Derived permission definitions get new FeatureIds at or above
 * c_FirstCustomFeatureId, copy fields from a parent definition, and copy its per-role
 * FeaturePermission rows inside a storage transaction. Argument checks use Preconditions.Check,
 * except the AddUser overloads, which use CheckNoThrowException and return InvalidArguments.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Classes;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.BusinessTools
{
    /// <summary>
    /// Stateless static helpers. All shared state lives in the JCCache and LocalizableStringManager
    /// singletons and in the storage reached through each Context, so two calls with the same
    /// context see each other's cache removals.
    /// </summary>
    public static class BTRole
    {
        /// <summary>
        /// Expiration passed to JCCache.AddOrGetExisting for the cached system-role list, in
        /// whatever unit that cache uses. ForceRefreshSystemId and CreateInvitedUsers remove the
        /// entry before it expires.
        /// </summary>
        private const int c_SystemRoleCacheExpirationTime = 120;
        /// <summary>
        /// Floor for generated FeatureIds. CreateCustomMatterTypePermission and
        /// SyncCustomMatterTypePermission never assign a new id below this value.
        /// </summary>
        public const int c_FirstCustomFeatureId = 10000;

        /// <summary>
        /// Create a new role.
        /// </summary>
        /// <param name="name">Role name.</param>
        /// <param name="context">Context.</param>
        /// <returns>New role object.</returns>
        public static OBVATO.Core.DataObjects.Role CreateNew(string name, OBVATO.Core.DataObjects.Context context) {
            // Passes a null fromRole, so the new role starts with no permissions.
            return CreateNew(name, null, context);
        }

        /// <summary>
        /// Create a new role.
        /// </summary>
        /// <param name="name">Role name.</param>
        /// <param name="fromRole">Role to be cloned.</param>
        /// <param name="context">Context.</param>
        /// <returns>New role object.</returns>
        public static OBVATO.Core.DataObjects.Role CreateNew(string name, OBVATO.Core.DataObjects.Role fromRole, OBVATO.Core.DataObjects.Context context) {
            // Uniqueness is tested against the single Value of every "role_name" localizable
            // string, with exact, case-sensitive comparison. A duplicate fails the checks before
            // any role or string is built.
            OBVATO.Utilities.Preconditions.Create()
                .Requires(!string.IsNullOrWhiteSpace(name), "name is not defined.")
                .Requires(context != null, "context is not defined.")
                .Requires(AlreadyExist(name, context) == false, "Role name already exists.")
                .Check();

            // Create role.
            var role = new OBVATO.Core.DataObjects.Role(context) {
                Name = OBVATO.Utilities.Singleton<OBVATO.Core.DataObjects.LocalizableStringManager>.Instance.CreateLocalisableString("role_name", name, null, context)
            };

            // If we want to copy permissions to new role.
            if (fromRole != null) {
                // Each source permission goes through Clone before it is added, so the new role's
                // list does not hold the same permission objects as fromRole's list.
                foreach (var permission in fromRole.Permissions) {
                    role.Permissions.Add(permission.Clone());
                }
            }

            return role;
        }

        /// <summary>
        /// Is role already exist.
        /// </summary>
        /// <param name="name">Role name.</param>
        /// <param name="context">Context.</param>
        /// <returns>True if role name is used otherwise false.</returns>
        public static bool AlreadyExist(string name, OBVATO.Core.DataObjects.Context context) {
            // Compares only each string's Value, case-sensitively. GetByName searches every
            // language value and ignores case, so a name can be rejected here yet resolve
            // differently there.
            return OBVATO.Utilities.Singleton<OBVATO.Core.DataObjects.LocalizableStringManager>.Instance.GetStringList("role_name", context).Any(x => x.Value == name);
        }

        /// <summary>
        /// Get roles of a user.
        /// </summary>
        /// <param name="userId">User identifier.</param>
        /// <param name="context">Context.</param>
        /// <returns>List of roles of a user.</returns>
        public static IEnumerable<OBVATO.Core.DataObjects.Role> GetFromUserId(int userId, OBVATO.Core.DataObjects.Context context) {
            // A userId of 0 counts as not defined and fails the check.
            OBVATO.Utilities.Preconditions.Create()
                .Requires(userId != 0, "userId is not defined.")
                .Requires(context != null, "context is not defined.")
                .Check();

            var roleLinkCollection = new OBVATO.Core.DataObjects.RoleLinkCollection(context);

            // A failed load returns null instead of an empty list, so callers must tell "load
            // failed" (null) from "no roles" (empty list).
            if (roleLinkCollection.Load(new Criterion(OBVATO.Core.DataObjects.CoreLoginEntity.RoleLink, OBVATO.Core.DataObjects.RoleLinkAttributes.UserLoginId, userId)) != OBVATO.Core.DataObjects.Status.Success) {
                return null;
            }

            var roles = new List<OBVATO.Core.DataObjects.Role>();

            foreach (var roleLink in roleLinkCollection) {
                // Each link contributes its Role. A user linked twice to the same role gets that
                // role twice in the result.
                roles.Add(roleLink.Role);
            }

            return roles;
        }

        /// <summary>
        /// Add a user to a role.
        /// </summary>
        /// <param name="roleSystemId">System role identifier.</param>
        /// <param name="userId">User identifier.</param>
        /// <param name="context">Context.</param>
        /// <returns>Status.</returns>
        public static OBVATO.Core.DataObjects.Status AddUser(int roleSystemId, int userId, OBVATO.Core.DataObjects.Context context) {
            // These checks return InvalidArguments instead of throwing, so callers always receive
            // a Status.
            if (!OBVATO.Utilities.Preconditions.Create()
                .Requires(roleSystemId != 0, "roleSystemId is not defined.")
                .Requires(userId != 0, "userId is not defined.")
                .Requires(context != null, "context is not defined.")
                .CheckNoThrowException()) {
                return OBVATO.Core.DataObjects.Status.InvalidArguments;
            }

            // Resolves the role from the cached system-role list. An unknown roleSystemId yields
            // null, which the overload below reports as InvalidArguments.
            var role = BTRole.GetBySystemId(roleSystemId, context);

            return AddUser(role, userId, context);
        }

        /// <summary>
        /// Add a user to a role.
        /// </summary>
        /// <param name="role">Role.</param>
        /// <param name="userId">User identifier.</param>
        /// <param name="context">Context.</param>
        /// <returns>Status.</returns>
        public static OBVATO.Core.DataObjects.Status AddUser(OBVATO.Core.DataObjects.Role role, int userId, OBVATO.Core.DataObjects.Context context = null) {
            if (!OBVATO.Utilities.Preconditions.Create()
                .Requires(userId != 0, "userId is not defined.")
                .Requires(role != null, "role is not defined.")
                .CheckNoThrowException()) {
                return OBVATO.Core.DataObjects.Status.InvalidArguments;
            }

            var status = OBVATO.Core.DataObjects.Status.Success;

            try {
                // With no context given, the role's own context is used for both the duplicate
                // check and the new link.
                context = context ?? role.Context;

                // Check if user already has this roleSystemId.
                if (BTRole.GetFromUserId(userId, context).Any(x => x.Id == role.Id)) {
                    return OBVATO.Core.DataObjects.Status.AlreadyExists;
                }

                var roleLink = new OBVATO.Core.DataObjects.RoleLink(context) {
                    RoleId = role.Id,
                    UserLoginId = userId
                };
                // The link's Save status is returned as is, so a storage failure surfaces as that
                // status rather than an exception.
                status = roleLink.Save();
            } catch (Exception) {
                // Any exception, from the duplicate check or from Save, becomes UnknownError, and
                // its details are not kept.
                status = OBVATO.Core.DataObjects.Status.UnknownError;
            }

            return status;
        }

        /// <summary>
        /// Get a role by role System identifier.
        /// </summary>
        /// <param name="roleSystemId">Role System identifier.</param>
        /// <param name="context">Context.</param>
        /// <returns>Role.</returns>
        public static OBVATO.Core.DataObjects.Role GetBySystemId(int roleSystemId, OBVATO.Core.DataObjects.Context context) {
            OBVATO.Utilities.Preconditions.Create()
                .Requires(roleSystemId != 0, "roleSystemId is not defined.")
                .Requires(context != null, "context is not defined.")
                .Check();

            // Both calls compute the same cache key, so the second one is normally served from the
            // cache. Null means LoadSystemRoles could not load the roles.
            if (BTRole.GetSystemRoles(context) == null) {
                return null;
            }

            // Returns the first role with that SystemId, or null when no system role carries it.
            return BTRole.GetSystemRoles(context).FirstOrDefault(x => x.SystemId == roleSystemId);
        }

        /// <summary>
        /// Get all available system roles in CaseTrakker.
        /// </summary>
        /// <param name="context">Context.</param>
        /// <returns>List of roles.</returns>
        public static List<OBVATO.Core.DataObjects.Role> GetSystemRoles(OBVATO.Core.DataObjects.Context context) {
            Preconditions.Create()
                .Requires(context != null, "context is not defined.")
                .Check();

            // The key combines the Role type, the name "system_roles" and the context.
            // ForceRefreshSystemId, CreateInvitedUsers and SynchMatterTypesPermissions rebuild the
            // same key to remove this entry.
            var key = OBVATO.Utilities.Singleton<OBVATO.Core.DataObjects.JCCache>.Instance.ComputeKey(typeof(OBVATO.Core.DataObjects.Role), "system_roles", context);
            // On a cache miss, LoadSystemRoles runs and its result is stored for
            // c_SystemRoleCacheExpirationTime. Later calls within that time get the stored list
            // without touching storage.
            return OBVATO.Utilities.Singleton<OBVATO.Core.DataObjects.JCCache>.Instance.AddOrGetExisting<List<OBVATO.Core.DataObjects.Role>>(key, c_SystemRoleCacheExpirationTime, () => 
            {
                return LoadSystemRoles(context);
            });
        }

        /// <summary>
        /// Get Id of a role by using its system Id.
        /// </summary>
        /// <param name="roleSystemId">Role System identifier.</param>
        /// <param name="context">Context.</param>
        /// <returns>Identifier of a role.</returns>
        public static int GetId(int roleSystemId, OBVATO.Core.DataObjects.Context context) {
            OBVATO.Utilities.Preconditions.Create()
                .Requires(roleSystemId != 0, "roleSystemId is not defined.")
                .Requires(context != null, "context is not defined.")
                .Check();

            // Goes through the cached list, so a role saved after the list was cached is not found
            // until the entry is removed or expires.
            var role = BTRole.GetBySystemId(roleSystemId, context);

            if (role == null) {
                // 0 signals "no such system role", either because none has that SystemId or
                // because the list failed to load.
                return 0;
            }

            return role.Id;
        }

        /// <summary>
        /// Is user has a role.
        /// </summary>
        /// <param name="user">User.</param>
        /// <param name="roleSystemId">Role System identifier.</param>
        /// <returns>True if the user has the role otherwise false.</returns>
        public static bool HasRole(OBVATO.Core.DataObjects.UserLogin user, int roleSystemId) {
            OBVATO.Utilities.Preconditions.Create()
                .Requires(roleSystemId != 0, "roleSystemId is not defined.")
                .Requires(user != null, "user is not defined.")
                .Check();

            // The role id comes from the cache, but the link count below reads storage directly.
            // New links are therefore seen at once, while new system roles wait for the cache.
            // When the SystemId is unknown, roleId is 0 and the count looks for links with RoleId
            // 0.
            var roleId = BTRole.GetId(roleSystemId, user.Context);

            var roleLinkCollection = new OBVATO.Core.DataObjects.RoleLinkCollection(user.Context);

            var criteria = new OBVATO.Core.Filter.Criteria();
            criteria.Add(new Criterion(OBVATO.Core.DataObjects.CoreLoginEntity.RoleLink, OBVATO.Core.DataObjects.RoleLinkAttributes.UserLoginId, user.Id));
            criteria.Add(new Criterion(OBVATO.Core.DataObjects.CoreLoginEntity.RoleLink, OBVATO.Core.DataObjects.RoleLinkAttributes.RoleId, roleId), OBVATO.Core.Filter.Criteria.LogicalOperartors.And);
            // QueryCount counts matching links without loading them. Example: user 12 with one
            // link to role 7 gives 1, so the result is true.
            return roleLinkCollection.QueryCount(criteria) > 0;
        }

        /// <summary>
        /// Get current user roles.
        /// </summary>
        /// <param name="context">Context.</param>
        /// <returns>List of roles.</returns>
        public static IEnumerable<OBVATO.Core.DataObjects.Role> GetCurrentRoles(OBVATO.Core.DataObjects.Context context) {
            // Returns null in two cases, never an empty collection: when the context has no
            // current profile ids, and when none of those ids matches a role.
            if (context.CurrentProfileIds.Any()) {
                var roles = new OBVATO.Core.DataObjects.RoleCollection(context);
                // Profile ids are matched against role Ids with an In criterion, so each current
                // profile id is treated as a role Id.
                roles.Load(new Criterion(OBVATO.Core.DataObjects.CoreLoginEntity.Role, OBVATO.Core.DataObjects.StandardAttributes.Id, context.CurrentProfileIds, Criterion.Operators.In));
                if (!roles.Any()) {
                    return null;
                }

                return roles;
            }
            return null;
        }

        /// <summary>
        /// Get roleIds from a userId.
        /// </summary>
        /// <param name="userId">User Id.</param>
        /// <param name="defaultRoleSystemId">Default role system id to return if there is no roles.</param>
        /// <param name="context">Context.</param>
        /// <returns>List of roleIds.</returns>
        public static int[] GetRoleIdsFromUserId(int userId, int defaultRoleSystemId, OBVATO.Core.DataObjects.Context context) {
            // Unlike GetFromUserId, a failed link load does not yield null here; it falls back to
            // the default role.
            OBVATO.Utilities.Preconditions.Create()
                .Requires(userId != 0, "userId is not defined.")
                .Requires(context != null, "context is not defined.")
                .Check();

            var roleLinkCollection = new OBVATO.Core.DataObjects.RoleLinkCollection(context);

            if (roleLinkCollection.Load(new Criterion(OBVATO.Core.DataObjects.CoreLoginEntity.RoleLink, OBVATO.Core.DataObjects.RoleLinkAttributes.UserLoginId, userId)) != OBVATO.Core.DataObjects.Status.Success) {
                // defaultRoleSystemId must name an existing system role. GetBySystemId rejects 0,
                // and its result is dereferenced without a null check.
                return new int[] { BTRole.GetBySystemId(defaultRoleSystemId, context).Id };
            }

            // if there is no role for the the userId, assign default role.
            if (!roleLinkCollection.Any()) {
                // A user with no links gets the default role's Id alone. Example: default SystemId
                // 2 mapping to role Id 14 gives {14}.
                return new int[] { BTRole.GetBySystemId(defaultRoleSystemId, context).Id };
            }

            // Reads RoleId straight from the links without loading Role objects. Example: links to
            // roles 3 and 7 give {3, 7}, in the order the collection loaded them.
            return roleLinkCollection.Select(x => x.RoleId).ToArray();
        }

        /// <summary>
        /// Force refreshing system role if the system Id (and all roles contained in cache).
        /// </summary>
        /// <param name="roleSystemId">Role system identifier.</param>
        /// <param name="context">Context.</param>
        public static void ForceRefreshSystemId(int roleSystemId, OBVATO.Core.DataObjects.Context context) {
            OBVATO.Utilities.Preconditions.Create()
                .Requires(roleSystemId != 0, "roleSystemId is not defined.")
                .Requires(context != null, "context is not defined.")
                .Check();

            // Per-role key, for example "system_4" for roleSystemId 4. This class never stores
            // anything under that key; it only removes it here.
            var key = $"system_{roleSystemId}";

            var computeKey = OBVATO.Utilities.Singleton<OBVATO.Core.DataObjects.JCCache>.Instance.ComputeKey(typeof(OBVATO.Core.DataObjects.Role), key, context);
            OBVATO.Utilities.Singleton<OBVATO.Core.DataObjects.JCCache>.Instance.Remove(computeKey);

            // Also drops the whole system-role list, so the next GetSystemRoles call reloads every
            // system role, not just the one named.
            computeKey = OBVATO.Utilities.Singleton<OBVATO.Core.DataObjects.JCCache>.Instance.ComputeKey(typeof(OBVATO.Core.DataObjects.Role), "system_roles", context);
            OBVATO.Utilities.Singleton<OBVATO.Core.DataObjects.JCCache>.Instance.Remove(computeKey);
        }

        /// <summary>
        /// Check if the role Id is a system role.
        /// </summary>
        /// <param name="roleId">Role Id.</param>
        /// <param name="context">Context.</param>
        /// <returns>True if role is a system role.</returns>
        public static bool IsSystemRole(int roleId, OBVATO.Core.DataObjects.Context context) {
            // Returns false both when roleId belongs to no system role and when the system roles
            // could not be loaded.
            var roles = BTRole.GetSystemRoles(context);
            if (roles == null) {
                return false;
            }
            return roles.Any(x => x.Id == roleId);
        }

        /// <summary>
        /// Get role from fr/en role name.
        /// </summary>
        /// <param name="roleName">Role name.</param>
        /// <param name="context"></param>
        /// <returns>Role object.</returns>
        public static OBVATO.Core.DataObjects.Role GetByName(string roleName, OBVATO.Core.DataObjects.Context context) {
            // Takes the first "role_name" string whose value in any language matches roleName,
            // ignoring case under the invariant culture. Example: "ADMIN" matches a string whose
            // en value is "Admin".
            var localizable = OBVATO.Utilities.Singleton<OBVATO.Core.DataObjects.LocalizableStringManager>.Instance.GetStringList("role_name", context).FirstOrDefault(x => x.Values.Values.Any(y => y.Equals(roleName, StringComparison.InvariantCultureIgnoreCase)));

            if (localizable == null) {
                return null;
            }

            var roles = new OBVATO.Core.DataObjects.RoleCollection(context);

            // Role.Name is compared with the localizable string's Id, so the role row stores a
            // reference to the string rather than the text itself.
            if (roles.Load(new Criterion(OBVATO.Core.DataObjects.CoreLoginEntity.Role, OBVATO.Core.DataObjects.RoleAttributes.Name, localizable.Id)) != OBVATO.Core.DataObjects.Status.Success) {
                return null;
            }

            // Returns null when no role uses that string, as well as on a failed load above.
            return roles.FirstOrDefault();
        }

        /// <summary>
        /// Adds to the passed role itself and returns that same object; nothing is saved here. If
        /// the feature definitions fail to load, the role comes back unchanged. For each
        /// definition, four Allowed permissions are appended with action ids 1, 2, 4 and 3, and
        /// existing permissions are not checked first.
        /// </summary>
        public static OBVATO.Core.DataObjects.Role CloneAdminSystemRole(OBVATO.Core.DataObjects.Role role) {

            var featureDefCollection = new FeaturePermissionDefinitionCollection(role.Context);
            if (featureDefCollection.Load() != Status.Success) {
                return role;
            }

            foreach (var featureDef in featureDefCollection) {
                FeaturePermission permission;

                // A fresh FeaturePermission is built for each action, so the role gains four
                // separate objects per feature rather than one reused instance.
                permission = new FeaturePermission(role.Context);
                permission.Access = FeaturePermissionAccess.Allowed;
                permission.ActionId = 1;
                permission.FeatureId = featureDef.FeatureId;
                role.Permissions.Add(permission);

                permission = new FeaturePermission(role.Context);
                permission.Access = FeaturePermissionAccess.Allowed;
                permission.ActionId = 2;
                permission.FeatureId = featureDef.FeatureId;
                role.Permissions.Add(permission);

                permission = new FeaturePermission(role.Context);
                permission.Access = FeaturePermissionAccess.Allowed;
                permission.ActionId = 4;
                permission.FeatureId = featureDef.FeatureId;
                role.Permissions.Add(permission);

                permission = new FeaturePermission(role.Context);
                permission.Access = FeaturePermissionAccess.Allowed;
                permission.ActionId = 3;
                permission.FeatureId = featureDef.FeatureId;
                role.Permissions.Add(permission);

            }

            return role;
        }

        /// <summary>
        /// Feature ids are taken once, before the loop, so only permissions the role held on entry
        /// are skipped. A feature with any existing permission is skipped entirely, even if only
        /// one action is present. An id repeated in featurePermissionDefIds is not in that
        /// snapshot, so both copies are processed. Each processed id gets four AddFeaturePermission
        /// calls, for actions 1, 3, 4 and 2.
        /// </summary>
        public static void AddPropertyFeaturePermissionToRole(Role role, IEnumerable<int> featurePermissionDefIds, Context context) {
            var roleFeatureIds = role.Permissions.Select(x => x.FeatureId).ToArray();
            foreach (var featurePermissionDefId in featurePermissionDefIds.Where(x => !roleFeatureIds.Contains(x))) {
                Singleton<PermissionManager>.Instance.AddFeaturePermission(role, featurePermissionDefId, 1);
                Singleton<PermissionManager>.Instance.AddFeaturePermission(role, featurePermissionDefId, 3);
                Singleton<PermissionManager>.Instance.AddFeaturePermission(role, featurePermissionDefId, 4);
                Singleton<PermissionManager>.Instance.AddFeaturePermission(role, featurePermissionDefId, 2);
            }
        }

        /// <summary>
        /// Create a role dedicated to invited users who has received the invitation as external user.
        /// Role creation is done when the package of templates is installed.
        /// </summary>
        /// <param name="entityContext"></param>
        /// <returns></returns>
        public static Role CreateInvitedUsers(Context entityContext) {

            // The name uses the same text for the fr, en and sys entries, and the new role carries
            // the InvitedUsers SystemId, which makes it a system role once saved.
            var role = new Role(entityContext);
            role.Name = Singleton<LocalizableStringManager>.Instance.CreateLocalisableString("role_name", new Dictionary<string, string>() { {"fr", "JMForm"}, { "en", "JMForm"}, { "sys", "JMForm"} }, entityContext, false, 0);
            role.SystemId = RoleSystemId.InvitedUsers;

            // Class ids of Actor, Matter and JaltetroDoc sit in the same list as the negative
            // built-in feature ids and are treated as feature ids below.
            var actorId = ClassIds.Get(typeof(Actor));
            var matterId = ClassIds.Get(typeof(Matter));
            var docId = ClassIds.Get(typeof(JaltetroDoc));
            
            var ids = new int[]{ 
                -910, // Search
                -905, // Folder
                -810, // Document
                -721, // Calendar
                -909, // My desktop
                actorId, // Actor
                matterId, // Matter
                docId, // Document
            };

            // Permissions are attached before Save, so they are persisted together with the role
            // by role.Save.
            AddPropertyFeaturePermissionToRole(role, ids, entityContext);

            var status = role.Save();

            // The system-role cache entry is removed whatever Save returned. On success, the next
            // GetSystemRoles call reloads and includes this role.
            var cacheKey = Singleton<JCCache>.Instance.ComputeKey(typeof(Role), "system_roles", entityContext);
            Singleton<JCCache>.Instance.Remove(cacheKey);

            // A failed save returns null, and the in-memory role is dropped.
            if (status != Status.Success) {
                return null;
            }

            return role;
        }

        /// <summary>
        /// Works in two passes over the matter-type classification tree. Items with a non-zero
        /// SystemId that map to a permission id have their existing definition moved under ParentId
        /// -818 and, unless their SystemId is 15, their description refreshed. Items with SystemId
        /// 0 and a BasedOnSystemId get a new child definition, copied from the definition of the
        /// item they are based on, plus copies of its per-role permissions. Missing definitions are
        /// skipped; any save failure ends the method with that status.
        /// </summary>
        public static Status CreateCustomMatterTypePermission(Context context) {
            var status = Status.Success;
            // Returns NotFound when the matter-type classification definition cannot be found,
            // before any string or definition is written.
            var matterTypeDefinition = BTClassification.GetClassificationDef(context, ClassificationSystemIds.MatterTypes, true);
            if (matterTypeDefinition == null) {
                return Status.NotFound;
            }
            // GetRecursiveList flattens the tree, and DistinctBy keeps only the first item for
            // each Value.Id. Both queries are deferred, so each Any and foreach below walks the
            // tree again.
            var matterClassifications = matterTypeDefinition.Items.GetRecursiveList().Where(x => x.SystemId != 0).DistinctBy(x => x.Value.Id);
            var actorClassifications = matterTypeDefinition.Items.GetRecursiveList().Where(x => x.SystemId == 0 && x.BasedOnSystemId.GetValueOrDefault() != 0).DistinctBy(x=> x.Value.Id);
            if (matterClassifications.Any()) {
                // The description string is registered under -818, the same number set as ParentId
                // on each definition in the loop. This happens only when at least one qualifying
                // item exists.
                Singleton<LocalizableStringManager>.Instance.CreateLocalisableString("permission_def_desc", new Dictionary<string, string>() { { "fr", "Type de dossier" }, { "sys", "Type de dossier" }, { "en", "Matter Type" } }, context, true, -818);
                foreach (var matterClassification in matterClassifications) {
                    int systemId = matterClassification.SystemId;
                    // Items for which GetMatterTypePermissionId returns 0 have no permission
                    // definition and are skipped.
                    int matterTypePermissionId = BTMatter.GetMatterTypePermissionId(matterClassification);
                    if (matterTypePermissionId != 0) {
                        FeaturePermissionDefinition featureDef = new FeaturePermissionDefinition(context);
                        Criterion criteria = new Criterion(CoreLoginEntity.FeaturePermissionDefinition, FeaturePermissionDefinitionAttributes.FeatureId, matterTypePermissionId);
                        status = featureDef.Load(criteria);
                        // A definition that fails to load is skipped, and status is reset to
                        // Success so it does not become the method's result.
                        if (status != Status.Success) {
                            status = Status.Success;
                            continue;
                        }
                        featureDef.ParentId = -818;

                        // The description update and the definition save share one transaction. If
                        // the update fails, its status is returned from the lambda and
                        // featureDef.Save is not reached.
                        status = context.Storage.Transaction(() => {
                            // For SystemId 15, or when the definition has no description, only the
                            // new ParentId is saved.
                            if (featureDef.LocalizableDescription != null && systemId != 15) {
                                status = UpdateLocalizableString(context, matterClassification.Value, featureDef.LocalizableDescription, "permission_def_desc", featureDef.FeatureId);
                                if (status != Status.Success) {
                                    return status;
                                }
                            }
                            return featureDef.Save();
                        });

                        if (status != Status.Success) {
                            // The first failure ends the method. Definitions already saved in
                            // earlier iterations stay saved.
                            return status;
                        }
                    }
                }
            }
            if (actorClassifications.Any()) {
                // Maps each classification Id to the role ids linked to it through RoleObjectLink
                // rows whose ObjectClassId is ClassificationItem. A classification with no linked
                // roles gets no entry and is unrestricted in the second pass. Example: item 55
                // linked to roles 3 and 8 gives {55: [3, 8]}, so only roles 3 and 8 receive copies
                // of the parent's permissions for item 55.
                Dictionary<int, List<int>> ClassProfils = new Dictionary<int, List<int>>();
                foreach (var actorClassification in actorClassifications) {
                    RoleObjectLinkCollection roleObjectLinkColl = new RoleObjectLinkCollection(context);
                    Criteria criteria2 = new Criteria();
                    criteria2.Add(new Criterion(BusinessEntity.RoleObjectLink, RoleObjectLinkAttributes.ObjectClassId, ClassIds.Get(typeof(ClassificationItem))));
                    criteria2.Add(new Criterion(BusinessEntity.RoleObjectLink, RoleObjectLinkAttributes.ObjectId, actorClassification.Id), Criteria.LogicalOperartors.And);
                    List<int> profilIds = roleObjectLinkColl.GetIds(RoleObjectLinkAttributes.RoleId, criteria2, true);
                    if (profilIds.Any()) {
                        ClassProfils.Add(actorClassification.Id, profilIds);
                    }
                }
                foreach (var actorClassification in actorClassifications) {
                    // Finds, within the same definition, the item this one is based on. If that
                    // item is not found, this classification is skipped without error.
                    ClassificationItem originalClassification = BTClassification.GetClassificationItem(actorClassification.Definition, actorClassification.BasedOnSystemId.Value);
                    if (originalClassification != null) {
                        int parentPermissionId = BTMatter.GetMatterTypePermissionId(originalClassification);
                        FeaturePermissionDefinition parentPermission = new FeaturePermissionDefinition(context);
                        Criterion filter = new Criterion(CoreLoginEntity.FeaturePermissionDefinition, FeaturePermissionDefinitionAttributes.FeatureId, parentPermissionId);
                        status = parentPermission.Load(filter);
                        // A parent definition that fails to load is skipped, with status reset to
                        // Success.
                        if (status != Status.Success) {
                            status = Status.Success;
                            continue;
                        }
                        FeaturePermissionDefinition childPermissionDef;

                        // The child takes ParentId, AvailableFlags and License from the parent and
                        // records the parent's FeatureId as ParentFeatureId. ObjectClassId and
                        // ObjectId tie it to the classification, and
                        // SyncCustomMatterTypePermission and SynchMatterTypesPermissions look it
                        // up by those two fields.
                        childPermissionDef = new FeaturePermissionDefinition(context);
                        childPermissionDef.ParentId = parentPermission.ParentId;
                        childPermissionDef.AvailableFlags = parentPermission.AvailableFlags;
                        childPermissionDef.ObjectId = actorClassification.Id;
                        childPermissionDef.ParentFeatureId = parentPermission.FeatureId;
                        childPermissionDef.License = parentPermission.License;
                        childPermissionDef.ObjectClassId = actorClassification.ClassId;

                        FeaturePermissionDefinitionCollection featureDefColl = new FeaturePermissionDefinitionCollection(context);
                        filter = new Criterion(DataObjects.CoreLoginEntity.FeaturePermissionDefinition, FeaturePermissionDefinitionAttributes.FeatureId, 0, Criterion.Operators.GreaterThan);
                        // Next custom feature id is the highest positive FeatureId plus one. For
                        // example, a maximum of 10042 gives 10043, and a maximum below 10000 starts
                        // the sequence at c_FirstCustomFeatureId. The id is read and then saved in a
                        // later transaction, so two runs at the same time can compute the same
                        // value.
                        int newFeatureId = featureDefColl.QueryAggregate<int>(DataObjects.AggregateFunctions.Max, DataObjects.FeaturePermissionDefinitionAttributes.FeatureId, filter, -1);
                        if (newFeatureId < BTRole.c_FirstCustomFeatureId) {
                            newFeatureId = BTRole.c_FirstCustomFeatureId;
                        } else {
                            newFeatureId = newFeatureId + 1;
                        }
                        // Example: with an existing maximum of 10042, the child gets 10043; with a
                        // maximum of 350, it gets 10000.
                        childPermissionDef.FeatureId = newFeatureId;

                        Dictionary<string, string> labels = new Dictionary<string, string>();
                        // Labels are copied from the fr, en and sys entries of the
                        // classification's value.
                        labels.Add("fr", actorClassification.Value["fr"]);
                        labels.Add("en", actorClassification.Value["en"]);
                        labels.Add("sys", actorClassification.Value["sys"]);
                        // The description is registered with newFeatureId as its id, linking the
                        // label to the new feature. This call runs before the transaction below
                        // starts.
                        childPermissionDef.setLocalizableDescription(Singleton<LocalizableStringManager>.Instance.CreateLocalisableString("permission_def_desc", labels, context, true, newFeatureId));
                        
                        FeaturePermissionCollection parentFeaturePermission = new FeaturePermissionCollection(context);
                        DataPermission emptyDataPermission = new DataPermission(context);
                        Criteria featurePermCriteria = new Criteria();
                        // Loads every permission row on the parent feature, for all roles and all
                        // actions. The role filter is applied inside the transaction.
                        featurePermCriteria.Add(new Criterion(CoreLoginEntity.FeaturePermission, FeaturePermissionAttributes.FeatureId, parentPermission.FeatureId, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);

                        status = parentFeaturePermission.Load(featurePermCriteria);
                        if (status != Status.Success) {
                            return status;
                        }
                        // The child definition is saved before any permission, so the new
                        // FeatureId exists before rows refer to it. Each copy keeps the parent
                        // row's action, role and access and only changes the FeatureId. The first
                        // failed save is returned from the transaction.
                        status = context.Storage.Transaction(() => {
                            status = childPermissionDef.Save();
                            if (status == Status.Success) {
                                foreach (var ppermission in parentFeaturePermission) {
                                    bool addPermission = true;
                                    // When the classification has an entry in ClassProfils, only
                                    // parent rows whose RoleId is in its list are copied. With no
                                    // entry, every parent row is copied.
                                    if (ClassProfils.Count > 0 && ClassProfils.ContainsKey(actorClassification.Id)) {
                                        List<int> profilIds;
                                        if (ClassProfils.TryGetValue(actorClassification.Id, out profilIds)) {
                                            addPermission = profilIds.Contains(ppermission.RoleId);
                                        } else {
                                            addPermission = false;
                                        }
                                    }
                                    if (!addPermission) {
                                        continue;
                                    }
                                    FeaturePermission permission = new FeaturePermission(context);
                                    permission.FeatureId = newFeatureId;
                                    permission.ActionId = ppermission.ActionId;
                                    permission.RoleId = ppermission.RoleId;
                                    permission.Access = ppermission.Access;
                                    status = permission.Save();
                                    if (status != Status.Success) {
                                        return status;
                                    }
                                }
                            }
                            return status;
                        });
                        if (status != Status.Success) {
                            // The first failed classification ends the method. Children created in
                            // earlier iterations remain.
                            return status;
                        }
                    }
                }
            }
            return status;
        }

        /// <summary>
        /// Keeps the permission definition of one classification item in step with the item. A
        /// non-zero SystemId refreshes the description of the item's existing definition when fr or
        /// en differ. SystemId 0 with no BasedOnSystemId needs nothing. SystemId 0 with a
        /// BasedOnSystemId has its child definition deleted, updated, or created as in
        /// CreateCustomMatterTypePermission, according to deletePermission and whether the child
        /// exists. SystemId 15 does nothing. Success clears the cached FeaturePermission list.
        /// </summary>
        public static Status SyncCustomMatterTypePermission(ClassificationItem classificationItem, Context context, bool deletePermission) {
            var status = Status.Success;

            if (classificationItem.Definition == null) {
                return Status.NotFound;
            }

            if (classificationItem != null && classificationItem.SystemId != 15) {
                if (classificationItem.SystemId != 0) {
                    int matterTypePermissionId = BTMatter.GetMatterTypePermissionId(classificationItem);
                    if (matterTypePermissionId != 0) {
                        FeaturePermissionDefinition permissionDef = new FeaturePermissionDefinition(context);
                        Criterion criterion = new Criterion(CoreLoginEntity.FeaturePermissionDefinition, FeaturePermissionDefinitionAttributes.FeatureId, matterTypePermissionId);
                        status = permissionDef.Load(criterion);
                        if (status != Status.Success) {
                            return status;
                        }
                        // Only the fr and en texts are compared, so a change to sys alone does not
                        // trigger an update.
                        if (classificationItem.Value["fr"] != permissionDef.LocalizableDescription["fr"] || classificationItem.Value["en"] != permissionDef.LocalizableDescription["en"]) {
                            status = UpdateLocalizableString(context, classificationItem.Value, permissionDef.LocalizableDescription, "permission_def_desc", permissionDef.FeatureId);
                            if (status != Status.Success) {
                                return status;
                            }
                        }
                    }
                } else {
                    // Items not based on another item have no derived definition. The method
                    // returns Success here, before the cache removal at the end.
                    if ((classificationItem.BasedOnSystemId ?? 0) == 0)
                        return Status.Success;

                    // The parent definition must load on every path, including deletion, and its
                    // load failure is returned before anything else is done.
                    int originalClassificationPermissionId = BTMatter.GetMatterTypePermissionId(BTClassification.GetClassificationItem(classificationItem.Definition, classificationItem.BasedOnSystemId.Value));
                    FeaturePermissionDefinition featurePermissionDef = new FeaturePermissionDefinition(context);
                    Criterion filter = new Criterion(DataObjects.CoreLoginEntity.FeaturePermissionDefinition, FeaturePermissionDefinitionAttributes.FeatureId, originalClassificationPermissionId);
                    status = featurePermissionDef.Load(filter);
                    if (status != Status.Success) {
                        return status;
                    }
                    Criteria featurePermCriteria = new Criteria();
                    featurePermCriteria.Add(new Criterion(DataObjects.CoreLoginEntity.FeaturePermissionDefinition, FeaturePermissionDefinitionAttributes.ObjectClassId, classificationItem.ClassId));
                    featurePermCriteria.Add(new Criterion(DataObjects.CoreLoginEntity.FeaturePermissionDefinition, FeaturePermissionDefinitionAttributes.ObjectId, classificationItem.Id), Criteria.LogicalOperartors.And);
                    FeaturePermissionDefinition permissionDef = new FeaturePermissionDefinition(context);

                    status = permissionDef.Load(featurePermCriteria);
                    // Deleting a definition that does not exist counts as success.
                    if (deletePermission && status == Status.NotFound) {
                        return Status.Success;
                    }
                    if (status == Status.Success) {
                        if (deletePermission) {
                            FeaturePermissionCollection featurePermissions = new FeaturePermissionCollection(context);
                            DataPermission emptyDataPermission = new DataPermission(context);
                            Criteria criteriaFeaturePermission = new Criteria();
                            criteriaFeaturePermission.Add(new Criterion(CoreLoginEntity.FeaturePermission, FeaturePermissionAttributes.FeatureId, permissionDef.FeatureId, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);

                            status = featurePermissions.Load(criteriaFeaturePermission);
                            if (status != Status.Success) {
                                return status;
                            }
                            // Permission rows are deleted before the definition they refer to, in
                            // one transaction, and the definition is deleted only if the rows were
                            // removed.
                            status = context.Storage.Transaction(() => {
                                status = featurePermissions.Delete();
                                if (status == Status.Success) {
                                    status = permissionDef.Delete();
                                }
                                return status;
                            });
                        } else {
                            // When the texts already match, status stays Success from the load and
                            // nothing is written.
                            if (classificationItem.Value["fr"] != permissionDef.LocalizableDescription["fr"] || classificationItem.Value["en"] != permissionDef.LocalizableDescription["en"]) {
                                status = UpdateLocalizableString(context, classificationItem.Value, permissionDef.LocalizableDescription, "permission_def_desc", permissionDef.FeatureId);
                            }
                        }
                    } else if (status == Status.NotFound && !deletePermission) {
                        FeaturePermissionDefinition childPermissionDef;
                        childPermissionDef = new FeaturePermissionDefinition(context);
                        childPermissionDef.ParentId = featurePermissionDef.ParentId;
                        childPermissionDef.AvailableFlags = featurePermissionDef.AvailableFlags;
                        childPermissionDef.ObjectId = classificationItem.Id;
                        childPermissionDef.ParentFeatureId = featurePermissionDef.FeatureId;
                        childPermissionDef.License = featurePermissionDef.License;
                        childPermissionDef.ObjectClassId = classificationItem.ClassId;
                        FeaturePermissionDefinitionCollection featureDefColl = new FeaturePermissionDefinitionCollection(context);
                        filter = new Criterion(DataObjects.CoreLoginEntity.FeaturePermissionDefinition, FeaturePermissionDefinitionAttributes.FeatureId, 0, Criterion.Operators.GreaterThan);
                        // Same id rule as CreateCustomMatterTypePermission: the highest positive
                        // FeatureId plus one, or c_FirstCustomFeatureId when the query yields a
                        // value below it.
                        int newFeatureId = featureDefColl.QueryAggregate<int>(DataObjects.AggregateFunctions.Max, DataObjects.FeaturePermissionDefinitionAttributes.FeatureId, filter, -1);
                        if (newFeatureId < BTRole.c_FirstCustomFeatureId) {
                            newFeatureId = BTRole.c_FirstCustomFeatureId;  // 1 to 9999 is used by core builtin features.
                        } else {
                            newFeatureId = newFeatureId + 1;
                        }

                        childPermissionDef.FeatureId = newFeatureId;

                        Dictionary<string, string> labels = new Dictionary<string, string>();
                        labels.Add("fr", classificationItem.Value["fr"]);
                        labels.Add("en", classificationItem.Value["en"]);
                        labels.Add("sys", classificationItem.Value["sys"]);

                        childPermissionDef.setLocalizableDescription(Singleton<LocalizableStringManager>.Instance.CreateLocalisableString("permission_def_desc", labels, context, true, newFeatureId));

                        FeaturePermissionCollection parentFeaturePermission = new FeaturePermissionCollection(context);
                        DataPermission emptyDataPermission = new DataPermission(context);
                        Criteria criteriaFeaturePermission = new Criteria();
                        criteriaFeaturePermission.Add(new Criterion(CoreLoginEntity.FeaturePermission, FeaturePermissionAttributes.FeatureId, featurePermissionDef.FeatureId, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);

                        status = parentFeaturePermission.Load(criteriaFeaturePermission);
                        if (status != Status.Success) {
                            return status;
                        }
                        status = context.Storage.Transaction(() => {
                            status = childPermissionDef.Save();
                            if (status == Status.Success) {
                                // Unlike CreateCustomMatterTypePermission, no RoleObjectLink
                                // filter is applied: every role holding a permission on the parent
                                // feature gets a copy.
                                foreach (var ppermission in parentFeaturePermission) {
                                    FeaturePermission permission = new FeaturePermission(context);
                                    permission.FeatureId = newFeatureId;
                                    permission.ActionId = ppermission.ActionId;
                                    permission.RoleId = ppermission.RoleId;
                                    permission.Access = ppermission.Access;
                                    status = permission.Save();
                                    if (status != Status.Success) {
                                        return status;
                                    }
                                }
                            }
                            return status;
                        });
                    }
                }
            }
            if (status == Status.Success) {
                // Removes the shared FeaturePermission "All" entry, so the next read reloads
                // permissions, including rows added or deleted above.
                var key = Singleton<JCCache>.Instance.ComputeKey(typeof(FeaturePermission), "All", context);
                Singleton<JCCache>.Instance.Remove(key);
            }
            return status;
        }

        /// <summary>
        /// For one role, copies permissions onto derived matter-type features it lacks. It walks
        /// every classification item with SystemId 0 that has a child definition. When the role has
        /// no permission with that definition's FeatureId, the role's own permission rows on the
        /// parent feature are copied to the child feature. Items without a child definition are
        /// skipped.
        /// </summary>
        public static OBVATO.Core.DataObjects.Status SynchMatterTypesPermissions(OBVATO.Core.DataObjects.Role role, OBVATO.Core.DataObjects.Context context) {
            var status = OBVATO.Core.DataObjects.Status.Success;
            var matterClassifications = BTClassification.GetClassificationDef(context, ClassificationSystemIds.MatterTypes, true).Items.GetRecursiveList().Where(x => x.SystemId == 0);
            foreach (var matterClassification in matterClassifications) {
                var criteria = new Criteria();
                criteria.Add(new Criterion(CoreLoginEntity.FeaturePermissionDefinition, FeaturePermissionDefinitionAttributes.ObjectClassId, matterClassification.ClassId));
                criteria.Add(new Criterion(CoreLoginEntity.FeaturePermissionDefinition, FeaturePermissionDefinitionAttributes.ObjectId, matterClassification.Id), Criteria.LogicalOperartors.And);

                FeaturePermissionDefinition permissionDef = new FeaturePermissionDefinition(context);
                status = permissionDef.Load(criteria);
                // Items without a derived definition are skipped, with status reset to Success.
                if (status == Status.NotFound) {
                    status = Status.Success;
                    continue;
                }
                if (status == Status.Success) {

                    // Checks the role's in-memory permissions. The rows created below are saved
                    // directly and are not added to role.Permissions.
                    if (role.Permissions.Any(x => x.FeatureId == permissionDef.FeatureId)) {
                        continue;
                    }
                    // Si Profil avec le PermissionDefinitionFeatureId (dossier matter_type) n'a pas la feature permission.
                    int originalClassificationPermissionId = BTMatter.GetMatterTypePermissionId(BTClassification.GetClassificationItem(matterClassification.Definition, matterClassification.BasedOnSystemId.Value));
                    FeaturePermissionDefinition parentPermission = new FeaturePermissionDefinition(context);
                    Criterion filter = new Criterion(DataObjects.CoreLoginEntity.FeaturePermissionDefinition, FeaturePermissionDefinitionAttributes.FeatureId, originalClassificationPermissionId);
                    status = parentPermission.Load(filter);
                    if (status != Status.Success) {
                        return status;
                    }
                    // Copier Feature Permission du Dossier Parent Type de dossier vers le nouveau fils à la Feature.
                    FeaturePermissionCollection parentFeaturePermissions = new FeaturePermissionCollection(context);
                    Criteria featurePermCriteria = new Criteria();
                    featurePermCriteria.Add(new Criterion(CoreLoginEntity.FeaturePermission, FeaturePermissionAttributes.FeatureId, parentPermission.FeatureId, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
                    // Restricted to this role, unlike the other two copy routines, which copy for
                    // every role. Example: role 5 holding actions 1 and 2 on the parent yields two
                    // rows for role 5 on the child feature.
                    featurePermCriteria.Add(new Criterion(CoreLoginEntity.FeaturePermission, FeaturePermissionAttributes.RoleId, role.Id), Criteria.LogicalOperartors.And);
                    status = parentFeaturePermissions.Load(featurePermCriteria);
                    if (status != Status.Success) {
                        return status;
                    }
                    // A local status is used inside the lambda, and the first failed save is
                    // returned as the transaction's result.
                    status = context.Storage.Transaction(() => {
                        Status transactionStatus = Status.Success;
                        foreach (var permission in parentFeaturePermissions) {
                            var newPermission = new FeaturePermission(context) {
                                FeatureId = permissionDef.FeatureId,
                                ActionId = permission.ActionId,
                                RoleId = permission.RoleId,
                                Access = permission.Access
                            };
                            transactionStatus = newPermission.Save();
                            if (transactionStatus != Status.Success) {
                                return transactionStatus;
                            }
                        }
                        return transactionStatus;
                    });

                    // Caches are cleared after each successful item, not once at the end, so later
                    // items and other readers see the new rows.
                    if (status == Status.Success) {
                        // Update membership cache.
                        var key = Singleton<JCCache>.Instance.ComputeKey(typeof(FeaturePermission), "All", context);
                        Singleton<JCCache>.Instance.Remove(key);

                        // Invalidate the cache in roles.
                        if (role.SystemId != 0) {
                            // For a system role, ForceRefreshSystemId also drops the system-role
                            // list, so cached Role objects are reloaded.
                            BTRole.ForceRefreshSystemId(role.SystemId, context);
                        }
                    }
                }
            }

            return status;
        }

        private static List<OBVATO.Core.DataObjects.Role> LoadSystemRoles(OBVATO.Core.DataObjects.Context context) {
            var roles = new OBVATO.Core.DataObjects.RoleCollection(context);
            // A system role is any role whose SystemId is not 0. A failed load returns null, which
            // callers above treat as "no system roles".
            if (roles.Load(new Criterion(OBVATO.Core.DataObjects.CoreLoginEntity.Role, OBVATO.Core.DataObjects.RoleAttributes.SystemId, 0, Criterion.Operators.NotEqual)) != OBVATO.Core.DataObjects.Status.Success) {
                return null;
            }

            // Materialises the collection into a List, the type the cache stores and
            // GetSystemRoles returns.
            return roles.ToList();
        }

        /// <summary>
        /// Copies only the languages the target already has; languages found only in the source are
        /// ignored. Example: source {fr: "A", en: "B", de: "C"} and target {fr, en} give fr "A" and
        /// en "B", and de is not added. Rank is copied, SystemId is set (callers pass the feature
        /// id), and the target is saved under typeName.
        /// </summary>
        private static Status UpdateLocalizableString(Context context, LocalizableString fromLocalizableString, LocalizableString toLocalizableString, string typeName, int systemId) {
            foreach (var label in fromLocalizableString.Values) {
                if (toLocalizableString.Values.ContainsKey(label.Key)) {
                    toLocalizableString[label.Key] = label.Value;
                }
            }
            toLocalizableString.Rank = fromLocalizableString.Rank;
            toLocalizableString.SystemId = systemId;

            return toLocalizableString.Save(context, typeName);
        }
    }
}
