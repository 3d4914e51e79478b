/*
 * Adds, creates and re-owns user logins inside an entity's own database, and moves entities in the
 * entity hierarchy. The AddUser overloads share one flow. They resolve the entity and open its
 * context, then resolve roles by name. If no login exists for the user name, they copy or build an
 * actor, save it, and create the login with its role links inside a storage transaction. If a
 * login already exists, they only add the role links it lacks. CreateUserFromHub and
 * ChangeOwnerForRemoteEntity serve remote-infra ownership. The remaining methods look up entities,
 * walk their parent chains, build contexts and reschedule or re-parent groups of entities.
 */
using System;
using System.Collections.Generic;
using System.IO;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Dialogs;
using OBVATO.Core.Filter;
using OBVATO.Core.Types;
using OBVATO.Utilities.Extensions;
using OBVATO.WebApi.Client;
using OBVATO.Core.BusinessTools;
using System.Linq;
using OBVATO.WebApi.Common.DataAnnotations;
using OBVATO.Core.LicenseManagement.Declarations;
using OBVATO.Utilities.Licensing.Declarations;
using static OBVATO.Core.Storage.DbStorage;
using OBVATO.Core.LicenseManagement;
using OBVATO.HubManagement.Service;
using OBVATO.HubManagement.Tools;
using OBVATO.Core.LicenseManagement.Helpers;
using OBVATO.Core.LicenseManagement.DataObjects;
using OBVATO.Utilities;
using OBVATO.Utilities.Logging;
using OBVATO.Core.BenchmarkLogger.Log.DataObjects;
using OBVATO.Core.MultiEntities.utils;
using OBVATO.Core.BackgroundService;
using OBVATO.Core.Login;
using OBVATO.Core.BenchmarkLogger.Impl;
using OBVATO.WebApi.Client.LicensingServer;
using OBVATO.Core.LicenseManagement.Types;
using OBVATO.Core.ReportServerBusinessTools;
using OBVATO.Core.Report;
using OBVATO.Core.DataObjects.Helpers;
using OBVATO.ImportExport.DataObjects;

namespace OBVATO.Core.MultiEntities.BusinessTools
{
    public partial class BTEntity
    {
        /// <summary>
        /// Builds a local actor and system-admin login from the hub's copy of a user account,
        /// looked up by name through the hub web client. An unknown name returns UserNotFound
        /// before anything is saved.
        /// </summary>
        static Status CreateUserFromHub(string newOwnerName, Context context)
        {
            Status status = 0;
            var webClient = GetHubWebClient(context);
            var remoteUser = ATAccountForServices.Get(webClient, newOwnerName);
            if (null == remoteUser)
                return Status.UserNotFound;

            Actor actor = null;
            // A moral remote account has only its FirstName copied, and it becomes the
            // organisation's Name.
            if (remoteUser.IsMoralActor)
            {
                actor = new MoralActor(context, ActorType.Moral)
                {
                    Name = remoteUser.FirstName,
                };
            }
            else
            {
                var ar = new PhysicalActor(context)
                {
                    FirstName = remoteUser.FirstName,
                    LastName = remoteUser.LastName,
                    Gender = remoteUser.Gender.Equals("Female", StringComparison.OrdinalIgnoreCase) ? Gender.Female : Gender.Male,
                    Title = Singleton<LocalizableStringManager>.Instance.GetLocalizableString("physical_actor_title", remoteUser.Title, context, true),
                };
                actor = ar;
            }

            actor.Language = new JCLanguage(remoteUser.Language);
            actor.Emails.Add(new Email(actor, context)
            {
                Address = remoteUser.Email,
                Type = Singleton<LocalizableStringManager>.Instance.GetLocalizableString("physical_email_type", PhysicalActorEmailSystemIds.Office, actor.Context, true),
                Rank = actor.Emails.NextRank()
            });

            // The actor must be saved first so the login below can point at a persisted actor; a
            // failed save stops here and no login is created.
            status = actor.Save();
            if (status != Status.OK)
                return status;

            // The remote e-mail serves as both UserCode and UserName, so later lookups by user
            // name find this login through the e-mail.
            var userLogin = new UserLogin(context)
            {
                Actor = actor,
                UserCode = remoteUser.Email,
                UserName = remoteUser.Email,
                IsEnabled = true,
            };

            // Every login created from the hub gets the SystemAdmin role.
            var role = OBVATO.Core.BusinessTools.BTRole.GetBySystemId(OBVATO.Classes.RoleSystemId.SystemAdmin, context);
            userLogin.RoleLinks.Add(new RoleLink(context) { Role = role });

            return userLogin.Save();
        }

        /// <summary>
        /// Moves ownership of an entity to a user who must already have a login in the entity's
        /// context; otherwise UserNotFound is returned with nothing changed. The steps run in a
        /// fixed order: remove the current owner, give a role-less new owner the RestrictedUsers
        /// role, set OwnerId, grant read-write access, then save the entity. The first non-OK
        /// status stops the sequence.
        /// </summary>
        public static Status ChangeOwnerForRemoteEntity(Entity entity, string currentOwnerName, string newOwnerName, string redirectUrl, bool removeCurrentAcces)
        {
            UserLogin newOwner = null;
            if (BTUserLogin.Exists(newOwnerName, entity.Context))
            {
                newOwner = BTAccount.Get(newOwnerName, entity.Context);
            }
            else
                return Status.UserNotFound;

            var status = RemoveOwnerForRemoteEntity(entity, currentOwnerName, removeCurrentAcces);

            if (status != Status.OK)
                return status;

            var roleRestricted = BTRole.GetBySystemId(OBVATO.Classes.RoleSystemId.RestrictedUsers, entity.Context);
            // A login with no role links at all gets the RestrictedUsers role; one that already
            // has any role keeps its roles unchanged.
            if (!System.Linq.Enumerable.Any(newOwner.RoleLinks))
            {
                BTRole.AddUser(roleRestricted, newOwner.Id, null);
            }

            entity.OwnerId = newOwner.Id;
            // Access is granted before the entity is saved, so a failed grant returns with the new
            // OwnerId set only in memory.
            status = GrantAccess(entity, newOwner, Core.DataObjects.DataPermissionAccess.ReadWrite);
            if(status != Status.OK)
                return status;
            return entity.Save();
        }

        /// <summary>
        /// On a remote infra the owner name comes from InfraSynchHelper; otherwise it is read from
        /// the loaded Owner, and an entity with no owner yields an empty string.
        /// </summary>
        public static string GetOwnerUserName(Entity entity)
        {
            if (entity.Context.GetIsRemoteInfra() == true)
            {
                return OBVATO.Core.MultiEntities.utils.InfraSynchHelper.GetOwnerUserName(entity);
            }
            else
                return entity.Owner != null ? entity.Owner.UserName : string.Empty;
        }
        
        /// <summary>
        /// Resolves the entity by key through the caller's login context, maps each role name to a
        /// Role in the entity's context and delegates to the Entity overload. The first unknown
        /// role name is logged and returns RoleNotFound before any user is touched. Any exception
        /// is logged and reported as Status.Error.
        /// </summary>
        public static Status AddUser(string entityKey, string[] roleNames, UserLogin userLogin, string externalUserValidationClassName = null, string accessTypeCode = null, string externalId = null)
        {
            try
            {
                var entity = BTEntity.Get(entityKey, userLogin.Context, false);
                Context context = CreateContext(entity, null, false, null);

                //get roles
                List<Role> roles = new List<Role>();
                foreach(var roleName in roleNames)
                {
                    var role = OBVATO.Core.BusinessTools.BTRole.GetByName(roleName, context);
                    if (role==null)
                    {
                        Log.Error("Role {0} is not found!", roleName);
                        return Status.RoleNotFound;
                    }
                    roles.Add(role);
                }

                var status = AddUser(entity, userLogin, roles, CreateContext(entity, null, false, null), false, externalUserValidationClassName, accessTypeCode, externalId);

                return status;
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                return Status.Error;
            }
        }

        /// <summary>
        /// Makes a user from another database usable in this entity's database, matching on
        /// UserName. When no login exists, the source actor is loaded from the caller's context and
        /// copied into the target context with a new office e-mail. A new login is then saved with
        /// its role links, plus an optional external id mapping. When the login already exists,
        /// only missing role links are added, and isOwner, the validation class, the access type
        /// and the external id are ignored.
        /// </summary>
        public static Status AddUser(Entity entity, UserLogin userLogin, IEnumerable<Role> roles, Context context, bool isOwner = false, string externalUserValidationClassName = null, string accessTypeCode = null, string externalId = null)
        {
            Status status = Status.OK;

            using (var log = LoggerHelper.CreateMethodLogger(Log, nameof(AddUser)))
            {

                var entityUserLogin = UserLogin.Load(userLogin.UserName, context);

                if (entityUserLogin == null)
                {
                    // The source actor is loaded through userLogin.Context, not the target
                    // context, because it lives in the caller's database; ActorNotFound is
                    // returned if it is missing.
                    var actor = Singleton<ActorCreator>.Instance.Create(userLogin.ActorId, userLogin.Context);

                    if (actor == null)
                    {
                        return Status.ActorNotFound;
                    }
 
                    Actor newActor = null;

                    // Any actor that is not a PhysicalActor is treated as a MoralActor, and its
                    // Name and NameEn are copied.
                    if (actor is PhysicalActor)
                    {
                        PhysicalActor temp = new Core.DataObjects.PhysicalActor(context)
                        {
                            FirstName = actor.CastTo<PhysicalActor>().FirstName,
                            LastName = actor.CastTo<PhysicalActor>().LastName,
                            Gender = actor.CastTo<PhysicalActor>().Gender,
                        };
                        if(actor.CastTo<PhysicalActor>().Title != null)
                        {
                            // The title is re-resolved in the target context by its SystemId, not
                            // copied as an object, because the localizable string must belong to
                            // the target database.
                            temp.Title = Singleton<LocalizableStringManager>.Instance.GetLocalizableString("physical_actor_title", actor.CastTo<PhysicalActor>().Title.SystemId, context, true);
                        }
                        newActor = temp;
                    }
                    else
                    {
                        newActor = new MoralActor(context, ActorType.Moral)
                        {
                            Name = actor.CastTo<MoralActor>().Name,
                            NameEn = actor.CastTo<MoralActor>().NameEn,
                        };
                    }
                    
                    newActor.Language = new JCLanguage(actor.Language.Code);
                    newActor.Emails.Add(new OBVATO.Core.DataObjects.Email(newActor, context)
                    {
                        Address = userLogin.UserName,
                        Type = Singleton<LocalizableStringManager>.Instance.GetLocalizableString("physical_email_type", PhysicalActorEmailSystemIds.Office, newActor.Context, true),
                        Rank = newActor.Emails.NextRank()
                    });

                    // The actor is saved outside the transaction so its Id is available for
                    // ActorId; a failed save returns before the login is built.
                    status = newActor.Save();

                    if (status != Status.OK)
                    {
                        return status;
                    }

                    entityUserLogin = new UserLogin(context)
                    {
                        ActorId = newActor.Id,
                        UserName = userLogin.UserName,
                        IsEnabled = roles.Any(),
                        Restriction = isOwner ? 0 : RestrictionLevel.Unrestricted,
                        RestrictionTimeSheet = isOwner ? 0 : RestrictionLevel.Unrestricted,
                        RestrictionEmployee = isOwner ? 0 : RestrictionLevel.Unrestricted
                    };

                    if (!string.IsNullOrWhiteSpace(externalUserValidationClassName))
                    {
                        entityUserLogin.ExternalValidation = externalUserValidationClassName;
                    }

                    if (!string.IsNullOrWhiteSpace(accessTypeCode))
                    {
                        entityUserLogin.AccessTypeCode = accessTypeCode;
                    }

                    foreach (var role in roles)
                    {
                        entityUserLogin.RoleLinks.Add(new RoleLink(context)
                        {
                            RoleId = role.Id,
                        });
                    }

                    // The login save and the external id mapping run as one MethodInTransaction,
                    // and its returned status becomes the method's result.
                    status = context.Storage.Transaction(new MethodInTransaction(() =>
                    {
                        var res = entityUserLogin.Save();

                        if (res == Status.OK && !string.IsNullOrWhiteSpace(externalId))
                        {
                            // An external id already mapped to another object makes the delegate
                            // return EntityRegistryKeyExists instead of saving a second mapping.
                            if (ExternalIdExists(externalId, context))
                            {
                                return Status.EntityRegistryKeyExists;
                            }
                            // The mapping ties the saved login's Id and ClassId to the caller's
                            // external id under the c_ExternalUserId name.
                            var mapApiExtrnalId = new IdMapping(context);
                            mapApiExtrnalId.ObjectId = entityUserLogin.Id;
                            mapApiExtrnalId.ObjectClassId = entityUserLogin.ClassId;
                            mapApiExtrnalId.ExternalName = c_ExternalUserId;
                            mapApiExtrnalId.ExternalClassId = entityUserLogin.ClassId.ToString();
                            mapApiExtrnalId.ExternalId = externalId;
                            res = mapApiExtrnalId.Save();
                        }

                        return res;

                    }), false, false);

                }
                else
                {
                    foreach (var role in roles)
                    {
                        // Role links are compared by RoleId, so roles the login already holds are
                        // skipped and adding the same roles twice is harmless.
                        if (!entityUserLogin.RoleLinks.Any(x => x.RoleId == role.Id))
                        {
                            BTRole.AddUser(role, entityUserLogin.Id, context);
                        }
                    }
                }
            }

            return status;
        }

        /// <summary>
        /// Same flow as the Entity overload, but every field comes from an Account and the new
        /// actor is always a PhysicalActor. The entity is resolved from Account.EntityKey in the
        /// multi-DB context. A null RoleNames list is allowed and yields an empty role list, which
        /// creates a disabled login. Exceptions are logged and turned into Status.Error.
        /// </summary>
        internal static Status AddUser(Account newAccount, Context multiDBContext, bool isOwner)
        {
            Status status = Status.OK;

            try
            {
                var entity = BTEntity.Get(newAccount.EntityKey, multiDBContext, false);
                Context context = CreateContext(entity, null, false, null);

                //get roles
                List<Role> roles = new List<Role>();
                if (newAccount.RoleNames != null)
                {
                    foreach (var item in newAccount.RoleNames)
                    {
                        var role = OBVATO.Core.BusinessTools.BTRole.GetByName(item, context);
                        if (role == null)
                        {
                            Log.Error("Role {0} is not found!", item);
                            return Status.RoleNotFound;
                        }
                        roles.Add(role);
                    }
                }

                // The account's Email is the user name used both to look up an existing login and
                // to name a new one.
                var entityUserLogin = UserLogin.Load(newAccount.Email, context);

                if (entityUserLogin == null)
                {
                    var newPhysicalActor = new PhysicalActor(context);
                    newPhysicalActor.FirstName = newAccount.FirstName;
                    newPhysicalActor.LastName = newAccount.LastName;
                    newPhysicalActor.Gender = newAccount.Gender;
                    // A Title of zero or less is left unset; a positive value is looked up as a
                    // physical_actor_title localizable string.
                    if (newAccount.Title > 0)
                    {
                        newPhysicalActor.Title = Singleton<LocalizableStringManager>.Instance.GetLocalizableString("physical_actor_title", newAccount.Title, context, true);
                    }
                    newPhysicalActor.Language = new JCLanguage(newAccount.LanguageIsoCode);
                    newPhysicalActor.Emails.Add(new OBVATO.Core.DataObjects.Email(newPhysicalActor, context)
                    {
                        Address = newAccount.Email,
                        Type = Singleton<LocalizableStringManager>.Instance.GetLocalizableString("physical_email_type", PhysicalActorEmailSystemIds.Office, newPhysicalActor.Context, true),
                        Rank = newPhysicalActor.Emails.NextRank()
                    });

                    status = newPhysicalActor.Save();

                    if (status != Status.OK)
                    {
                        return status;
                    }

                    entityUserLogin = new UserLogin(context)
                    {
                        ActorId = newPhysicalActor.Id,
                        UserName = newAccount.Email,
                        IsEnabled = roles.Any(),
                        Restriction = isOwner ? 0: RestrictionLevel.Unrestricted,
                        RestrictionTimeSheet = isOwner ? 0 : RestrictionLevel.Unrestricted,
                        RestrictionEmployee = isOwner ? 0 : RestrictionLevel.Unrestricted
                    };
                    
                    if (!string.IsNullOrWhiteSpace(newAccount.ExternalUserValidationClassName))
                    {
                        entityUserLogin.ExternalValidation = newAccount.ExternalUserValidationClassName;
                    }

                    if (!string.IsNullOrWhiteSpace(newAccount.AccessTypeCode))
                    {
                        entityUserLogin.AccessTypeCode = newAccount.AccessTypeCode;
                    }

                    foreach (var item in roles)
                    {
                        entityUserLogin.RoleLinks.Add(new RoleLink(context)
                        {
                            RoleId = item.Id,
                        });
                    }

                    // The login save and the optional external id mapping run in one transaction
                    // delegate, in the same way as the Entity overload.
                    status = context.Storage.Transaction(new MethodInTransaction(() => {

                        var res = entityUserLogin.Save();

                        if(res == Status.OK && !string.IsNullOrWhiteSpace(newAccount.ExternalId))
                        {
                            if (ExternalIdExists(newAccount.ExternalId, context))
                            {
                                return Status.EntityRegistryKeyExists;
                            }

                            var mapApiExtrnalId = new IdMapping(context);
                            mapApiExtrnalId.ObjectId = entityUserLogin.Id;
                            mapApiExtrnalId.ObjectClassId = entityUserLogin.ClassId;
                            mapApiExtrnalId.ExternalName = c_ExternalUserId;
                            mapApiExtrnalId.ExternalClassId = entityUserLogin.ClassId.ToString();
                            mapApiExtrnalId.ExternalId = newAccount.ExternalId;
                            res = mapApiExtrnalId.Save();
                        }

                        return res;

                    }), false, false);
                }
                else
                {
                    // For an existing login, only roles it does not yet link to are added; the
                    // other Account fields are not applied.
                    foreach (var item in roles)
                    {
                        if (!entityUserLogin.RoleLinks.Any(x => x.RoleId == item.Id))
                        {
                            BTRole.AddUser(item, entityUserLogin.Id, null);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                return Status.Error;
            }

            return status;
        }

        /// <summary>
        /// Returns the chain from the topmost ancestor down to the given entity, because each
        /// parent is inserted at index 0. An entity whose ParentId equals its own Id counts as a
        /// root. For example, entity 7 with parent 3, whose parent 1 has ParentId 1, yields [1, 3,
        /// 7]. An unknown id yields an empty list.
        /// </summary>
        public static List<Entity> GetEntityParents(int entityId, Context multiDbContext)
        {
            List<Entity> retList = new List<Entity>();
            var entity = Singleton<EntityCreator>.Instance.Create(entityId, multiDbContext);

            if (entity != null)
            {
                retList.Add(entity);
                // A self-parented entity is its own root, so the walk is skipped and the list
                // holds only that entity.
                if (entity.Id != entity.ParentId)
                {
                    Entity e = entity.Parent;

                    while (e != null)
                    {
                        retList.Insert(0, e);

                        // The walk ends either at a null Parent or at an ancestor that points to
                        // itself.
                        if (e.Id != e.ParentId)
                        {
                            e = e.Parent;
                        }
                        else
                        {
                            break;
                        }
                    }
                }
            }

            return retList;

        }

        /// <summary>
        /// Any exception from the lookup or from IsValid is logged, and the method returns false
        /// instead of throwing.
        /// </summary>
        public static bool IsValid(string entityKey, Context multiDbContext)
        {
            bool result = false;
            try
            {
                var entity = Get(entityKey, multiDbContext);

                result = entity.IsValid();
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
            return result;
        }

        /// <summary>
        /// Requires a non-null context and a non-empty key, parses the key as a
        /// ConflictRegistrationKey, and throws ArgumentException when parsing fails. The entity is
        /// then looked up by the parsed ConflictEntityKey, with the active check controlled by
        /// checkIfEntityIsActive.
        /// </summary>
        public static Entity GetEntityFromConflictRegKey(string regKey, Context multiDBcontext, bool checkIfEntityIsActive = true)
        {
            Preconditions.Create()
                .Requires(multiDBcontext != null, "multiDBcontext is not defined!")
                .Requires(!string.IsNullOrEmpty(regKey), "regKey is not defined!")
                .Check();
            ConflictRegistrationKey entityKey = null;
            if (!ConflictRegistrationKey.TryParse(regKey, out entityKey))
                throw new ArgumentException("Invalid conflict registration key");
            return Get(entityKey.ConflictEntityKey, multiDBcontext, checkIfEntityIsActive);
        }

        /// <summary>
        /// Rejects a null context and a non-positive id, then loads the entity by id and builds its
        /// context with the same default arguments the AddUser paths use.
        /// </summary>
        public static Context CreateContext(int id, Context multiDBcontext)
        {
            Preconditions.Create()
                .Requires(multiDBcontext != null, "context is not defined!")
                .Requires(id > 0, "entity id is not defined!")
                .Check();

            var entity = Singleton<EntityCreator>.Instance.Create(id, multiDBcontext);
            return CreateContext(entity, null, false, null);
        }

        /// <summary>
        /// The service context comes from the multi-entities configuration attached to the entity
        /// context; null is returned when that configuration yields no context.
        /// </summary>
        public static Context CreateServiceContext(Context entityContext)
        {
            var entityBaseDescriptor = entityContext.GetMultiEntitiesConfig();
            var serviceContext = entityBaseDescriptor.CreateContext();
            if (serviceContext == null) {
                return null;
            }
            return serviceContext;
        }
        
        /// <summary>
        /// Looks up only an active entity with the given key. At most one row is loaded, ordered by
        /// ascending Id, so the lowest Id wins if several active entities share a key. A failed
        /// load returns null, and no match yields null from FirstOrDefault.
        /// </summary>
        public static Entity GetEntity(string entityKey, Context multiDBcontext)
        {
            var lst = new EntityCollection(multiDBcontext);
            lst.SortDescriptor.Add(MultiEntitiesEnum.Entity, StandardAttributes.Id, SortOrder.Ascending);

            var cri = new Criteria();
            cri.Add(new Criterion(MultiEntitiesEnum.Entity, EntityAttributes.IsActive, true));
            cri.Add(new Criterion(MultiEntitiesEnum.Entity, EntityAttributes.Key, entityKey));

            if (lst.Load(cri, 0, 1) != Status.OK)
                return null;

            return lst.FirstOrDefault();
        }

        /// <summary>
        /// Moves entities to another application environment by scheduling an update rather than
        /// changing them directly. A null or empty id array, or an unknown environment id, returns
        /// OK with nothing done. Every loaded entity is checked before anything is scheduled. One
        /// the caller cannot edit returns AccessDenied. A move to a lower AppVersion or to a
        /// different infra throws.
        /// </summary>
        public static Status ChangeAppEnvironment(Context context, int[] entityIds, int appEnvId)
        {
            Status status = OBVATO.Core.DataObjects.Status.OK;
            if (entityIds != null && entityIds.Length > 0)
            {
                var newAppEnv = Singleton<AppEnvironmentCreator>.Instance.Create(appEnvId, context);
                if (newAppEnv != null)
                {
                    var list = new EntityCollection(context);
                    list.Load(new Criterion(MultiEntitiesEnum.Entity, StandardAttributes.Id,
                        entityIds, OBVATO.Core.Filter.Criterion.Operators.In), 0);
                    foreach (var item in list)
                    {
                        if (!item.CanEdit)
                        {
                            return Status.AccessDenied;
                        }

                        // Blocks a downgrade: an entity on AppVersion 5 cannot move to an
                        // environment with AppVersion 4, while an equal or higher version passes.
                        if ((item.AppEnvRef != null) && (item.AppEnvRef.AppVersion > newAppEnv.AppVersion))
                        {
                            throw new Exception(string.Format(MutliEntitiesCoreStrings.ErrChangeEntityEnvironmentLowerVersion, item.Name, item.AppEnvRef.AppVersion, newAppEnv.Name, newAppEnv.AppVersion));
                        }

                        // Entities with no current environment skip both the version check and the
                        // infra check.
                        if ((item.AppEnvRef != null) && (item.AppEnvRef.InfraId != newAppEnv.InfraId))
                        {
                            throw new Exception("Le changement d'environnement doit être fait sur le même infra.");
                        }
                    }

                    // checkNewEntityStatusCanUpdate asks the scheduler to also verify that each
                    // entity's status allows the update.
                    status = BTScheduledUpdate.ScheduleEntities(list, newAppEnv.AppEnvKey,
                        context: context, checkNewEntityStatusCanUpdate: true);
                }
            }
            return status;
        }

        /// <summary>
        /// Re-parents the given entities under a managing entity, rejecting any move that would
        /// create a cycle. Null or empty ids, or an unknown parent id, return OK with no change.
        /// The edit check and the cycle check both run before the single collection save.
        /// InfraSynchHelper.Synchronize runs for each entity only after a successful save.
        /// </summary>
        public static Status ChangeEntityParent(Context context, int[] entityIds, int newParentId)
        {
            Status status = OBVATO.Core.DataObjects.Status.OK;
            if (entityIds != null && entityIds.Length > 0)
            {
                var newParent = Singleton<EntityCreator>.Instance.Create(newParentId, context);
                if (newParent != null)
                {

                    // Only an entity flagged IsManagingEntity may become a parent; any other
                    // target throws.
                    if (!newParent.IsManagingEntity)
                    {
                        throw new Exception(string.Format(MutliEntitiesCoreStrings.ErrChangeEntityParentNotManagingEntity, newParent.Name));
                    }

                    var list = new EntityCollection(context);
                    list.Load(new Criterion(MultiEntitiesEnum.Entity, StandardAttributes.Id,
                        entityIds, OBVATO.Core.Filter.Criterion.Operators.In), 0);
                    foreach (var item in list)
                    {
                        if (!item.CanEdit)
                        {
                            // Returns before saving, so any Parent already assigned to earlier
                            // items in this loop stays only in memory.
                            return Status.AccessDenied;
                        }
                        item.Parent = newParent;
                    }

                    // The set is seeded with the moved ids, and the loop walks up from the new
                    // parent, adding each ancestor. Moving entity 5 under 9, where 9's parent is
                    // 5, adds 9 and then fails on 5, so the move throws. Moving an entity under
                    // itself fails on the first add. A repeated ancestor in an existing loop also
                    // throws instead of looping forever.
                    HashSet<int> ids = new HashSet<int>(entityIds);
                    for (Entity ancestor = newParent; ancestor != null;
                        ancestor = ancestor.Parent != null && ancestor.ParentId != ancestor.Id ? ancestor.Parent : null)
                    {
                        if (!ids.Add(ancestor.Id))
                        {
                            throw new Exception(string.Format(MutliEntitiesCoreStrings.ErrChangeEntityParentInfiniteRecursion, newParent.Name, ancestor.Name));
                        }
                    }

                    status = list.Save();
                    if (status == Status.OK)
                    {
                        foreach (var item in list)
                        {
                            InfraSynchHelper.Synchronize(item);
                        }
                    }
                }
            }
            return status;
        }
    }
}
