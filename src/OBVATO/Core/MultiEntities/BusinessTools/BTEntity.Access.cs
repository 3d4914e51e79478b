/*
 * Resolves and manages users' access to entities, working across the multi-DB context and each
 * entity's own context. Lookups done for a given login first swap the shared context's current
 * login and profile ids to that user's. After the load they put the caller's values back. Grant,
 * revoke and invite paths check their arguments without throwing, check the caller's feature
 * permission in the entity context, then read or change DataPermission records, turning exceptions
 * into Status codes. Deletion, licensing sync, template copy and owner change resolve the entity
 * through Get, then act inside storage transactions, hand off to the global infra or schedule a
 * job.
 */
using OBVATO.Classes;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.MultiEntities.utils;
using OBVATO.Core.Storage;
using OBVATO.Core.Types;
using OBVATO.Licensing.LicensingSvc;
using OBVATO.Utilities;
using OBVATO.Utilities.Commands;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Helpers;
using OBVATO.Utilities.Logging;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;

namespace OBVATO.Core.MultiEntities.BusinessTools
{
    /// <summary>
    ///  Defines operations on the Entity.
    /// </summary>
    public partial class BTEntity
    {
        /// <summary>
        /// Gets the entities that can user log on.
        /// </summary>
        /// <param name="loginName">The login.</param>
        /// <param name="multiDBcontext">The multi DBcontext.</param>
        /// <returns></returns>
        public static IEnumerable<Entity> GetEntities(string loginName, Context multiDBcontext, string partnerEntityID = null, DateTime? activeDate = null)
        {
            // This check throws, so a null context or a blank login fails before any context state
            // is touched, unlike the later methods that return a Status.
            Preconditions.Create().
                Requires(multiDBcontext != null, "context is not defined!").
                Requires(!string.IsNullOrWhiteSpace(loginName), "loginName is not defined!").Check();

            var user = BTAccount.Get(loginName, multiDBcontext);

            // Saves the caller's login and profile ids so they can be put back after the load,
            // because the same context object is shared with the caller.
            var curLogin = multiDBcontext.CurrentLoginId;
            var curProfiles = multiDBcontext.CurrentProfileIds;
            multiDBcontext.CurrentLoginId = user.Id;
            // From here until the restore below, the context carries the target user's login id
            // and restricted-user role ids, so the load runs with that user's identity instead of
            // the caller's.
            multiDBcontext.CurrentProfileIds = BTRole.GetRoleIdsFromUserId(user.Id, RoleSystemId.RestrictedUsers, multiDBcontext);

            var entities = new EntityCollection(multiDBcontext) { ForceRestricted = true };

            // The top-level filter is IsActive AND the partner group built below.
            var criteria1 = new Criteria();
            criteria1.Add(new Criterion(MultiEntitiesEnum.Entity, EntityAttributes.IsActive, true), Criteria.LogicalOperartors.And);

            // The group joins its partner conditions with Or. Example: with partnerEntityID "P1"
            // it matches PartnerEntityId "P1", null or empty. With no partner given, only null and
            // empty remain, so entities that belong to a partner are left out.
            var criteria11 = new Criteria();

            if (!string.IsNullOrWhiteSpace(partnerEntityID)) // filtrer celles appartenant au partner
            {
                criteria11.Add(new Criterion(MultiEntitiesEnum.Entity, EntityAttributes.PartnerEntityId, partnerEntityID), Criteria.LogicalOperartors.Or);
            }

            // Null and empty string both count as having no partner, so each needs its own Or
            // condition.
            criteria11.Add(new Criterion(MultiEntitiesEnum.Entity, EntityAttributes.PartnerEntityId, null, Criterion.Operators.IsNull), Criteria.LogicalOperartors.Or); // ajouter les entités sans partner
            criteria11.Add(new Criterion(MultiEntitiesEnum.Entity, EntityAttributes.PartnerEntityId, string.Empty), Criteria.LogicalOperartors.Or); // ajouter les entités sans partner

            criteria1.Add(criteria11, Criteria.LogicalOperartors.And);

            // A lifetime filter on StartsAt/EndsAt is added only when activeDate is given, using a
            // range from that date to the same date. Without it, lifetime is not filtered.
            if (activeDate != null)
            {
                BTCriteria.AddMultiDateRangeCriteria(criteria1, MultiEntitiesEnum.Entity,
                    LifetimeAttributes.StartsAt, LifetimeAttributes.EndsAt, new DateRange(activeDate, activeDate), false, true);
            }

            entities.Load(criteria1);

            // Puts back the caller's identity saved above before the results are returned.
            multiDBcontext.CurrentLoginId = curLogin;
            multiDBcontext.CurrentProfileIds = curProfiles;

            // Results are sorted by Name and copied into an array, so the returned list no longer
            // depends on the collection.
            return entities.OrderBy(x => x.Name).ToArray();
        }

        /// <summary>
        /// Gets the entity.
        /// </summary>
        /// <param name="loginName">Name of the login.</param>
        /// <param name="entityKey">The entity key.</param>
        /// <param name="multiDBcontext">The multi DBcontext.</param>
        /// <returns></returns>
        public static Entity GetEntity(string loginName, string entityKey, Context multiDBcontext)
        {
            // This check throws when the context is null or the login or key is blank.
            Preconditions.Create().
                Requires(multiDBcontext != null, "context is not defined!").
                Requires(!string.IsNullOrWhiteSpace(loginName), "loginName is not defined!").
                Requires(!string.IsNullOrWhiteSpace(entityKey), "entityKey is not defined!").
                Check();

            // These defaults only matter when the identity is swapped. On remote infra no account
            // is looked up and the context's identity is left as it is.
            int curLogin = 0;
            int[] curProfiles = null;
            // The swap here and the restore below are guarded by the same remote-infra test, so
            // the restore runs only when the swap did.
            if (!multiDBcontext.GetIsRemoteInfra().GetValueOrDefault())
            {
                var user = BTAccount.Get(loginName, multiDBcontext);

                curLogin = multiDBcontext.CurrentLoginId;
                curProfiles = multiDBcontext.CurrentProfileIds;
                multiDBcontext.CurrentLoginId = user.Id;
                multiDBcontext.CurrentProfileIds = BTRole.GetRoleIdsFromUserId(user.Id, RoleSystemId.RestrictedUsers, multiDBcontext);
            }

            var oColl = new EntityCollection(multiDBcontext);
            // Sorting by Id together with the one-row page below means that if several active
            // entities share the key, the first one in Id order is returned.
            oColl.SortDescriptor.Add(MultiEntitiesEnum.Entity, StandardAttributes.Id);

            var criteria1 = new Criteria();
            criteria1.Add(new Criterion(MultiEntitiesEnum.Entity, EntityAttributes.IsActive, true), Criteria.LogicalOperartors.And);
            criteria1.Add(new Criterion(MultiEntitiesEnum.Entity, EntityAttributes.Key, entityKey), Criteria.LogicalOperartors.And);

            // Loads at most one row, starting at offset 0.
            oColl.Load(criteria1, 0, 1);

            if (!multiDBcontext.GetIsRemoteInfra().GetValueOrDefault())
            {
                multiDBcontext.CurrentLoginId = curLogin;
                multiDBcontext.CurrentProfileIds = curProfiles;
            }

            // Returns null when no active entity has the key.
            return oColl.FirstOrDefault();
        }

        /// <summary>
        /// Invites the someone to access an entity.
        /// </summary>
        /// <param name="actorId">The identifier.</param>
        /// <param name="email">The email.</param>
        /// <param name="siteUrl">The site URL.</param>
        /// <param name="comments">The comments.</param>
        /// <param name="entityContext">The entity context.</param>
        /// <param name="multiDBContext">The context.</param>
        /// <param name="entityName">The name of the entity.</param>
        /// <param name="useContextUser"></param>
        /// <param name="expirationDate">A date on which the invitation expires.</param>
        /// <returns></returns>
        public static Status InviteSomeone(int actorId, string email, string siteUrl,
            string comments, Context entityContext, Context multiDBContext, string entityName = "", bool useContextUser = true, DateTime? expirationDate = null)
        {
            // Argument failures return INVALID_ARGUMENT instead of throwing. The entity context
            // must already carry an entity key, which is used below to name the entity and to
            // target the email job.
            if (!Preconditions.Create().
                Requires(multiDBContext != null, "multiDBContext is not defined!").
                Requires(entityContext != null, "entityContext is not defined!").
                Requires(actorId != 0, "actorId is not defined!").
                Requires(!string.IsNullOrWhiteSpace(email), "guest is not defined!").
                Requires(!string.IsNullOrWhiteSpace(siteUrl), "siteUrl is not defined!").
                Requires(entityContext.GetEntityKey() != null, "entity key not set in the context!").
                CheckNoThrowException())
                return Status.INVALID_ARGUMENT;

            Status result = Status.SUCCEEDED;
            // The early returns inside this using block still dispose the method logger.
            using (var perflog = LoggerHelper.CreateMethodLogger(Log, "InviteSomeone"))
            {
                try
                {
                    // vérifier que l'utilisateur doit être invité existe sinon c'est une erreur
                    if (!BTAccount.Exists(email, multiDBContext))
                    {
                        perflog.Error("User {0} does not exist", email);
                        return Status.INVALID_ARGUMENT;
                    }

                    // Builds the recipient actor from actorId in the entity context. The
                    // invitation is addressed to this actor, while the email only has to match an
                    // existing account.
                    var contextActor = ActorCreator.Instance.Create(actorId, entityContext);
                    if (contextActor == null) return Status.BUG;

                    // When no name is passed, the entity is looked up by the context's key. An
                    // empty name and a null name are treated the same here.
                    if (string.IsNullOrEmpty(entityName))
                    {
                        var ent = Get(entityContext.GetEntityKey(), multiDBContext, true);
                        entityName = ent.Name;
                    }

                    var info = new InvitationInfo
                    {
                        SiteUrl = siteUrl,
                        EntityName = entityName,
                        Email = email,
                        Comments = comments,
                    };

                    // Sets the expiration only when one is given, so otherwise InvitationInfo
                    // keeps its own default.
                    if (expirationDate != null)
                    {
                        info.ExpirationDate = expirationDate;
                    }

                    // A physical actor is addressed with title, first name and last name. Any
                    // other actor gets an empty title and first name, with its display name put in
                    // the last-name field.
                    if (contextActor is PhysicalActor)
                    {
                        // When the title is missing, it is first derived from gender so the check
                        // below can use it.
                        if (contextActor.CastTo<PhysicalActor>().Title == null)
                        {
                            BTActor.SyncTitleWithGender(contextActor.CastTo<PhysicalActor>(), contextActor.Context);
                        }

                        // A title whose system id is None gives an empty string. Otherwise the
                        // title text is taken in the recipient actor's language code.
                        if (contextActor.CastTo<PhysicalActor>().Title != null && contextActor.CastTo<PhysicalActor>().Title.SystemId != PhysicalActorTitleSystemIds.None)
                            info.ToTitle = contextActor.CastTo<PhysicalActor>().Title.Values[contextActor.Language.Code];
                        else
                            info.ToTitle = string.Empty;

                        info.ToFirstName = contextActor.CastTo<PhysicalActor>().FirstName;
                        info.ToLastName = contextActor.CastTo<PhysicalActor>().LastName;
                    }
                    else
                    {
                        info.ToTitle = string.Empty;
                        info.ToFirstName = string.Empty;
                        info.ToLastName = contextActor.DisplayName;
                    }

                    // With useContextUser, the sender fields come from the entity context's
                    // current user. Without it, the From fields are left unset.
                    if (useContextUser)
                    {
                        var currentUser = BTAccount.Get(entityContext.CurrentUserCode, entityContext);
                        var currentActor = ActorCreator.Instance.Create(currentUser.ActorId, entityContext) as PhysicalActor;
                        // The sender must resolve to a PhysicalActor. Any other actor type makes
                        // the as-cast return null, and the method then returns BUG.
                        if (currentActor == null) return Status.BUG;

                        if (currentActor.Title == null)
                        {
                            BTActor.SyncTitleWithGender(currentActor, currentActor.Context);
                        }

                        // The sender's title is looked up in the recipient's language code, not
                        // the sender's.
                        info.FromTitle = currentActor.Title != null ? currentActor.Title.Values[contextActor.Language.Code] : string.Empty;
                        info.FromFirstName = currentActor.FirstName;
                        info.FromLastName = currentActor.LastName;
                    }

                    // The recipient's language is also passed as the email's language.
                    info.LanguageIsoCode = contextActor.Language.Code;

                    // Nothing is sent here. The invitation email is scheduled as a job for the
                    // entity key, and the job's scheduling status becomes the result.
                    result = BTJobDef.ScheduleSendInvitationEmail(info, multiDBContext, entityContext.GetEntityKey(), false);
                }
                catch (UnknownUserException ex)
                {
                    // An UnknownUserException maps to BUG and any other exception maps to FATAL.
                    // Both are logged with their message only.
                    perflog.Error(ex.Message);
                    result = Status.BUG;
                }
                catch (Exception ex)
                {
                    perflog.Error(ex.Message);
                    result = Status.FATAL;
                }
            }

            return result;
        }

        /// <summary>
        /// Grants access to the entity for the specified login name.
        /// </summary>
        /// <param name="entityName">Name of the entity.</param>
        /// <param name="loginName">Name of the login.</param>
        /// <param name="entityContext">The entity context.</param>
        /// <param name="multiDBContext">The context.</param>
        /// <returns></returns>
        public static Status GrantAccess(string entityName, string loginName, Context entityContext, Context multiDBContext)
        {
            // Non-throwing check: a missing argument returns INVALID_ARGUMENT.
            if (!Preconditions.Create().
                Requires(multiDBContext != null, "multiDBContext is not defined!").
                Requires(entityContext != null, "entityContext is not defined!").
                Requires(!string.IsNullOrWhiteSpace(loginName), "loginName is not defined!").
                Requires(!string.IsNullOrWhiteSpace(entityName), "entityName is not defined!").
                CheckNoThrowException())
                return Status.INVALID_ARGUMENT;

            // Verifier que le current user a permission de grant sur dataperm
            Status result = Status.SUCCEEDED;

            using (var perflog = LoggerHelper.CreateMethodLogger(Log, "GrantAccess"))
            {
                // The caller, seen through entityContext, must hold the GrantDataPermission
                // feature. This check sits outside the try, so a denial returns ACCESS_DENIED and
                // is never turned into FATAL.
                if (PermissionManager.Instance.GetAccess(typeof(DataPermission), (int)DataPermission.FeatureId.GrantDataPermission, entityContext)
                    != FeaturePermissionAccess.AllowAccess)
                    return Status.ACCESS_DENIED;

                try
                {
                    // On remote infra the grant is forwarded through ExternalHubHelper and no
                    // local DataPermission is written.
                    if (multiDBContext.GetIsRemoteInfra().GetValueOrDefault())
                    {
                        return ExternalHubHelper.GrantAccess(loginName, entityName, multiDBContext);
                    }

                    // On the local path the entity and the account are resolved in the multi-DB
                    // context and Read access is granted. Any lookup failure falls through to the
                    // catch and returns FATAL.
                    var entity = Get(entityName, multiDBContext, false);
                    var user = BTAccount.Get(loginName, multiDBContext);
                    result = GrantAccess(entity, user, DataPermissionAccess.Read);
                }
                catch (Exception ex)
                {
                    perflog.Error(ex.Message);
                    result = Status.FATAL;
                }
            }

            return result;
        }

        /// <summary>
        /// Grants access to the entity for the specified user.
        /// </summary>
        /// <param name="entity">The entity.</param>
        /// <param name="user">The user.</param>
        /// <param name="permissions">The permissions.</param>
        /// <returns></returns>
        public static Status GrantAccess(Entity entity, UserLogin user, DataPermissionAccess permissions = DataPermissionAccess.Read)
        {
            // The entity's own context must not be remote infra, because this overload writes
            // DataPermission records directly. The string overload forwards the remote case
            // elsewhere.
            if (!Preconditions.Create().
                Requires(entity != null, "entity is not defined!").
                Requires(user != null, "user is not defined!").
                Requires(!entity.Context.GetIsRemoteInfra().GetValueOrDefault(), "cannot be executed on remote infra!").
                CheckNoThrowException())
                return Status.INVALID_ARGUMENT;

            var result = Status.SUCCEEDED;
            using (var perflog = LoggerHelper.CreateMethodLogger(Log, "GrantAccess"))
            {
                // Any existing permission of this user on the entity is updated in place, so no
                // second record is added.
                var perm = PermissionManager.Instance.GetDataPermission(entity, user.Id);
                if (perm != null)
                {
                    // HasFlag is true only when every requested bit is already set. In that case
                    // nothing is saved and SUCCEEDED is returned. Example: stored Read and
                    // requested Read means no save.
                    if (perm.Access.HasFlag(permissions))
                        return result;

                    // Adds the missing bits and keeps the ones already granted, so a grant never
                    // narrows existing access.
                    perm.Access = perm.Access | permissions;
                }
                else
                {
                    perm = PermissionManager.Instance.CreateDataPermission(entity, permissions, user.Id);
                }

                // This one Save persists both new and merged permissions. A failed save is logged
                // as a warning and its status is returned.
                result = perm.Save();
                if (result != Status.SUCCEEDED)
                {
                    perflog.Warn("Unable to grant access on {0} to user id {1}", entity.Name, user.Id);
                }
            }

            return result;
        }

        /// <summary>
        /// Determines whether user has access on entity.
        /// </summary>
        /// <param name="entity">The entity.</param>
        /// <param name="user">The user.</param>
        /// <param name="permissions">The permissions.</param>
        /// <returns></returns>
        public static bool HasAcess(Entity entity, UserLogin user, DataPermissionAccess permissions = DataPermissionAccess.Read)
        {
            // Null arguments return false instead of an error, so a caller cannot tell invalid
            // input apart from missing access.
            if (!Preconditions.Create().
                Requires(entity != null, "entity is not defined!").
                Requires(user != null, "user is not defined!").
                CheckNoThrowException())
                return false;

            using (LoggerHelper.CreateMethodLogger(Log, "HasAcess"))
            {
                var perm = PermissionManager.Instance.GetDataPermission(entity, user.Id);
                // True only when a permission exists and holds all the requested flags. A combined
                // request needs every one of its bits.
                if (perm != null && perm.Access.HasFlag(permissions))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Revokes the access for the specified user name.
        /// </summary>
        /// <param name="entityKey">The entity key.</param>
        /// <param name="loginName">Name of the login.</param>
        /// <param name="entityContext">The entity context.</param>
        /// <param name="multiDBContext">The multi database context.</param>
        /// <returns></returns>
        public static Status RevokeAccess(string entityKey, string loginName, Context entityContext, Context multiDBContext)
        {
            // Argument failures return INVALID_ARGUMENT. The login name is not part of this check.
            if (!Preconditions.Create().
                Requires(multiDBContext != null, "multiDBContext is not defined!").
                Requires(entityContext != null, "entityContext is not defined!").
                Requires(!string.IsNullOrWhiteSpace(entityKey), "entityKey is not defined!").
                CheckNoThrowException())
                return Status.INVALID_ARGUMENT;

            // A blank login is treated as a no-op that succeeds.
            if (string.IsNullOrWhiteSpace(loginName))
                return Status.SUCCEEDED;

            Status result = Status.SUCCEEDED;

            using (var perflog = LoggerHelper.CreateMethodLogger(Log, "RevokeAccess"))
            {
                // The caller must hold RevokeDataPermission in entityContext. A denial returns
                // ACCESS_DENIED before anything is resolved.
                if (PermissionManager.Instance.GetAccess(typeof(DataPermission), (int)DataPermission.FeatureId.RevokeDataPermission, entityContext)
                    != FeaturePermissionAccess.AllowAccess)
                    return Status.ACCESS_DENIED;

                try
                {
                    // If the entity cannot be resolved, the outer handler catches it and returns
                    // FATAL.
                    var entity = Get(entityKey, multiDBContext, false);

                    try
                    {
                        var user = BTAccount.Get(loginName, multiDBContext);
                        result = RevokeAccess(entity, user);
                    }
                    catch (UnknownUserException)
                    {
                        // When the login has no account, the pending-access record for this login
                        // and entity is removed instead of a DataPermission.
                        result = BTPendingAccess.Remove(loginName, entity.Id, multiDBContext);
                    }
                }
                catch (Exception ex)
                {
                    perflog.Error(ex.Message);
                    result = Status.FATAL;
                }
            }

            return result;
        }

        /// <summary>
        /// Revokes the access for the specified user name.
        /// </summary>
        /// <param name="entity">The entity.</param>
        /// <param name="user">The user.</param>
        /// <returns></returns>
        public static Status RevokeAccess(Entity entity, UserLogin user)
        {
            // A null entity or user returns INVALID_ARGUMENT.
            if (!Preconditions.Create().
                Requires(entity != null, "entity is not defined!").
                Requires(user != null, "user is not defined!").
                CheckNoThrowException())
                return Status.INVALID_ARGUMENT;

            Status result = Status.SUCCEEDED;

            using (LoggerHelper.CreateMethodLogger(Log, "RevokeAccess"))
            {
                // All matching permissions are deleted inside one storage transaction on the
                // entity's context, and the transaction's status becomes the result.
                result = entity.Context.Storage.Transaction(() =>
                {
                    // Matches on user id, class id and object id, so only this user's permissions
                    // on exactly this entity are selected. The list is copied to an array before
                    // the deletes start.
                    var perms = entity.Permissions
                                   .Where(x => x.UserLoginId == user.Id && x.ObjectClassId == entity.ClassId && x.ObjectId == entity.Id).ToArray();
                    // Each Delete overwrites result, so the returned status is the last delete's.
                    // If nothing matches, result stays SUCCEEDED.
                    foreach (var perm in perms)
                        result = perm.Delete();

                    return result;
                }, true, false);
            }

            return result;
        }

        /// <summary>
        /// Revokes the access for the specified user name.
        /// </summary>
        /// <param name="loginName">Name of the login.</param>
        /// <param name="entityKey">The entity key.</param>
        /// <param name="multiDBContext">The multi database context.</param>
        /// <returns></returns>
        public static Status RevokeAccess(string loginName, string entityKey, Context multiDBContext)
        {
            // Follows the same revoke flow as the overload that takes two contexts, but without
            // the feature-permission check or the logger scope. Here a blank login is an argument
            // error, not a no-op.
            if (!Preconditions.Create().
                Requires(!string.IsNullOrWhiteSpace(loginName), "loginName is not defined!").
                Requires(!string.IsNullOrWhiteSpace(entityKey), "entityKey is not defined!").
                Requires(multiDBContext != null, "multiDBContext is not defined!").
                CheckNoThrowException())
                return Status.INVALID_ARGUMENT;

            Status result = Status.SUCCEEDED;

            try
            {
                var entity = Get(entityKey, multiDBContext, false);
                try
                {
                    var user = BTAccount.Get(loginName, multiDBContext);
                    result = RevokeAccess(entity, user);
                }
                catch (UnknownUserException)
                {
                    result = BTPendingAccess.Remove(loginName, entity.Id, multiDBContext);
                }
            }
            catch (Exception ex)
            {
                // Any other failure, including an entity that cannot be resolved, is logged and
                // returned as FATAL.
                Log.Error(ex.Message);
                result = Status.FATAL;
            }

            return result;
        }

        /// <summary>
        /// Schedules the deletion of the entity.
        /// </summary>
        /// <param name="entityKey">The entity key.</param>
        /// <param name="multiDBContext">The multi DB context.</param>
        /// <returns></returns>
        public static bool ScheduleDelete(string entityKey, Context multiDBContext)
        {
            // Invalid arguments return false.
            if (!Preconditions.Create().
                Requires(multiDBContext != null, "context is not defined!").
                Requires(!string.IsNullOrEmpty(entityKey), "entityKey is not defined!").
                CheckNoThrowException())
                return false;

            using (LoggerHelper.CreateMethodLogger(Log, "ScheduleDelete"))
            {
                // Every step runs in one transaction on the multi-DB storage. If the lambda
                // returns early with a non-success status, that becomes the transaction's status.
                Status stat = multiDBContext.Storage.Transaction(() =>
                {
                    var entity = Get(entityKey, multiDBContext, false);
                    // The entity is marked Deleting and stripped of all permissions rather than
                    // removed. The actual removal is left to the job scheduled below.
                    entity.EntityState = EntityState.Deleting;
                    entity.Permissions.Clear();

                    var res = entity.Save();
                    if (res != Status.SUCCEEDED)
                        return res;

                    // synchronize with global infra
                    InfraSynchHelper.Synchronize(entity, true);

                    // The entity returned by GetJurisZoneEntity for the same key, if there is one,
                    // goes through the same mark, clear, save and sync steps. A failed save there
                    // returns its status and stops before the job is scheduled.
                    var juriszone = GetJurisZoneEntity(entityKey, multiDBContext);
                    if (juriszone != null)
                    {
                        juriszone.EntityState = EntityState.Deleting;
                        juriszone.Permissions.Clear();

                        res = juriszone.Save();
                        if (res != Status.SUCCEEDED)
                            return res;

                        // synchronize with global infra
                        InfraSynchHelper.Synchronize(juriszone, true);
                    }

                    // The delete job is scheduled last, only after every save has succeeded. Its
                    // own result is not checked.
                    BTJobDef.ScheduleEntityDeleteJob(entity, multiDBContext, false);
                    return Status.SUCCEEDED;
                }, false, false);

                // Callers only learn success or failure, not the specific Status.
                return stat == Status.SUCCEEDED;
            }
        }

        /// <summary>
        /// Synchronizes the licensing data of the entity.
        /// </summary>
        /// <param name="entityKey">The entity key.</param>
        /// <param name="licensingData">The data coming from licensing.</param>
        /// <param name="forceRefresh">if set to <c>true</c> [force refresh].</param>
        /// <param name="multiDBContext">The context.</param>
        /// <exception cref="System.ArgumentException"></exception>
        /// <exception cref="SynchLicensingException"></exception>
        public static void SynchLicensingData(string entityKey, DCLicensingData licensingData, Context multiDBContext, bool forceRefresh = true)
        {
            // This check throws when the context is null or the key is empty.
            Preconditions.Create().
                Requires(multiDBContext != null, "context is not defined!").
                Requires(!string.IsNullOrEmpty(entityKey), "entityKey is not defined!").
                Check();

            using (var perflog = LoggerHelper.CreateMethodLogger(Log, "SynchLicensingData"))
            {
                var entity = Get(entityKey, multiDBContext, false);
                // Delegates to the Entity overload. Any non-success status becomes a
                // SynchLicensingException, so callers get an exception rather than a status.
                Status stat = SynchLicensingData(entity, licensingData, forceRefresh);
                if (stat != Status.SUCCEEDED)
                {
                    throw new SynchLicensingException();
                }
            }
        }


        /// <summary>
        /// Gets the licensing data of the entity.
        /// </summary>
        /// <param name="entityKey">The entity key.</param>
        /// <param name="fillOtherItems">if set to <c>true</c> fills the other items.</param>
        /// <param name="multiDBContext">The multiDBContext.</param>
        /// <returns></returns>
        public static DCLicensingData GetLicensingData(string entityKey, bool fillOtherItems, Context multiDBContext)
        {
            // This check throws on bad arguments. The Entity overload builds the data, with
            // fillOtherItems passed through unchanged.
            Preconditions.Create().
            Requires(multiDBContext != null, "context is not defined!").
            Requires(!string.IsNullOrEmpty(entityKey), "entityKey is not defined!").
            Check();

            DCLicensingData entityData = null;
            using (var perflog = LoggerHelper.CreateMethodLogger(Log, "SynchLicensingData"))
            {
                var entity = Get(entityKey, multiDBContext, false);
                entityData = GetLicensingData(entity, fillOtherItems);
            }
            return entityData;
        }

        /// <summary>
        /// Copies document templates later used by the system.
        /// </summary>
        /// <param name="entityContext">The entityContext.</param>
        /// <returns>Operation result.</returns>
        public static Status CopyJcSrv(Context entityContext)
        {
            // A null context returns INVALID_ARGUMENT.
            if (!Preconditions.Create().
                Requires(entityContext != null, "entityContext is not defined!").
                CheckNoThrowException())
                return Status.INVALID_ARGUMENT;

            Status result = Status.SUCCEEDED;

            using (var perflog = LoggerHelper.CreateMethodLogger(Log, "CopyDocTemplates"))
            {
                try
                {
                    // The source is the "_JcSrv" folder under the application environment's GED
                    // root. If it does not exist, nothing is copied and the result stays
                    // SUCCEEDED.
                    var src = Path.Combine(entityContext.GetAppEnvironment().GedRootPath, "_JcSrv");
                    if (Directory.Exists(src))
                    {
                        var ging = CoreModule.GetCoreModule(entityContext);
                        // The destination is a folder of the same name under the core module's JC
                        // document path.
                        var dest = Path.Combine(ging.GetJCDocumentPath(), "_JcSrv");

                        FileHelper.Copy(src, dest, null);
                    }
                }
                catch (Exception ex)
                {
                    // Any failure during the lookup or the copy is logged and reported as FATAL.
                    result = Status.FATAL;
                    perflog.Error("Unable to copy document templates. {0}", ex.Message);
                }
            }

            return result;
        }

        /// <summary>
        /// Determines whether the entity is a publishing entity.
        /// </summary>
        /// <param name="entityKey">The entity key.</param>
        /// <param name="multiDBContext">The context.</param>
        /// <returns></returns>
        public static bool IsPublishingEntity(string entityKey, Context multiDBContext)
        {
            // A blank key returns false without a lookup.
            if (string.IsNullOrWhiteSpace(entityKey))
                return false;

            var entity = Get(entityKey, multiDBContext, true);
            // This covers Get returning no entity for the key, which is also reported as false.
            if (entity == null)
                return false;

            return entity.IsPublic;
        }

        /// <summary>
        /// Changes the owner for the specified entity key.
        /// </summary>
        /// <param name="entityKey">The entity key.</param>
        /// <param name="newOwnerName">New name of the owner.</param>
        /// <param name="multiDBContext">The multi DB context.</param>
        /// <returns></returns>
        public static Status ChangeOwner(string entityKey, string newOwnerName, Context multiDBContext)
        {
            // Only an UnknownEntityException is mapped here, to NOT_RESOLVED. Any other exception
            // reaches the caller.
            Status stat = Status.SUCCEEDED;
            try
            {
                var entity = Get(entityKey, multiDBContext, false);
                string currentOwnerName = GetOwnerUserName(entity);

                // Passes a null redirectUrl, so a new owner without a login yields NOT_RESOLVED
                // instead of a scheduled change.
                stat = ChangeOwner(entity, currentOwnerName, newOwnerName, null);
            }
            catch (UnknownEntityException)
            {
                stat = Status.NOT_RESOLVED;
            }

            return stat;
        }

        /// <summary>
        /// Changes the owner for the specified entity.
        /// </summary>
        /// <param name="entity">The entity.</param>
        /// <param name="currentOwnerName">Current name of the owner.</param>
        /// <param name="newOwnerName">New name of the owner.</param>
        /// <param name="redirectUrl">If provided, a job is scheduled in case the user does not exist.</param>
        /// <returns></returns>
        public static Status ChangeOwner(Entity entity, string currentOwnerName, string newOwnerName, string redirectUrl)
        {
            Status result = Status.SUCCEEDED;

            // pour hub on ne massacre pas les codes de paroles
            if (entity.Context.GetIsRemoteInfra().GetValueOrDefault())
            {
                // On remote infra the change is delegated. A new owner missing from the entity's
                // context is created from the hub, the current owner is removed there, and
                // InfraSynchHelper gets the flag that RemoveEntityOwner reports.
                Context ctx = CreateContext(entity, null, false);
                if (!BTUserLogin.Exists(newOwnerName, ctx, true))
                {
                    result = CreateUserFromHub(newOwnerName, ctx);
                    // Only NOT_RESOLVED from user creation stops the change. Any other status lets
                    // it go on.
                    if (result == Status.NOT_RESOLVED)
                        return Status.NOT_RESOLVED;
                }

                bool isuserDefinedCode;
                RemoveEntityOwner(currentOwnerName, ctx, out isuserDefinedCode);
                return InfraSynchHelper.ChangeOwner(entity, currentOwnerName, newOwnerName, redirectUrl, isuserDefinedCode);
            }

            // Nothing changes when the new name equals the current owner's (a case-sensitive
            // comparison), or when there is no owner and no new name.
            if (entity.Owner != null && entity.Owner.UserName.Equals(newOwnerName))
                return result;

            if (entity.Owner == null && string.IsNullOrWhiteSpace(newOwnerName))
                return result;

            UserLogin newOwner = null;
            // The new owner must already exist as a login in entity.Context. If not, a redirectUrl
            // schedules the change, and without one the method returns NOT_RESOLVED.
            if (BTUserLogin.Exists(newOwnerName, entity.Context, true))
            {
                newOwner = BTAccount.Get(newOwnerName, entity.Context);
            }
            else
            {
                // if the new owner login is not in the entity context, it's possible it's a ccu login from another entity
                // in this case, it should exist in the global infra

                if (redirectUrl != null)
                    return ScheduleChangeOwner(newOwnerName, entity, redirectUrl);

                return Status.NOT_RESOLVED;
            }

            // Kept so the in-memory owner can be put back if the change fails.
            var currentOwner = entity.Owner;

            // A separate context for the entity's own storage, since ownership is changed in both
            // stores.
            var entityContext = CreateContext(entity, null, false);
            if (entityContext == null)
                return Status.BUG;

            // One storage reference per store, each with its own transaction opened below.
            var globalStorageRef = entity.Context.Storage.NewReference();
            var entityStorageRef = entityContext.Storage.NewReference();

            try
            {
                globalStorageRef.Open(false);
                entityStorageRef.Open(false);

                globalStorageRef.BeginTransaction();
                entityStorageRef.BeginTransaction();

                // The steps run in order, each only if the previous one succeeded: remove the
                // current owner in the entity context, set up the new owner across both contexts,
                // then save the entity.
                result = RemoveCurrentOwner(entity, entityContext);
                if (result == Status.SUCCEEDED)
                {
                    result = SetupOwner(entity, newOwner, entity.Context, entityContext);
                }

                if (result == Status.SUCCEEDED)
                {
                    result = entity.Save();
                }

                // Both transactions receive the same final status, so the two stores are ended the
                // same way.
                globalStorageRef.EndTransaction(result);
                entityStorageRef.EndTransaction(result);

                globalStorageRef.Close();
                entityStorageRef.Close();
            }
            catch (Exception ex)
            {
                // On an exception both references are closed with it, and the global store's close
                // status becomes the result.
                result = globalStorageRef.Close(ex);
                entityStorageRef.Close(ex);
            }

            if (result != Status.SUCCEEDED)
            {
                // On failure the entity object gets its previous owner back, so it does not keep
                // an owner assigned during the failed steps.
                entity.Owner = currentOwner;
            }

            return result;
        }
    }
}
