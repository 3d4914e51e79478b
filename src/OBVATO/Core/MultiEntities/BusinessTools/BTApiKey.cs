/*
 * Maps API keys to user names per entity and keeps the mapping as ApiKey records in the hub
 * context. GetUserName first looks for a stored record matching both the entity key and the API
 * key. If there is none and the entity is not on remote infrastructure, it asks the entity's own
 * authentication database for the user name. It then stores the result with AddOrUpdate so later
 * calls find it in the hub.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;
using System.Linq;

namespace OBVATO.Core.MultiEntities.BusinessTools
{
    public static class BTApiKey
    {
        public static ApiKeyCollection GetByEntityKey(string entityKey, Context hubContext)
        {
            ApiKeyCollection apiKeyMgr = new ApiKeyCollection(hubContext);

            Status status = apiKeyMgr.Load(new Filter.Criterion(MultiEntitiesEnum.ApiKey, ApiKeyAttributes.EntityKey, entityKey));

            return status != Status.OK ? null : apiKeyMgr;
        }

        public static string GetUserName(string entityKey, string apiKey, Context hubContext)
        {
            Entity entity = BTEntity.GetEntity(entityKey, hubContext);

            // An unknown entity key returns null before any API key lookup.
            if (entity == null)
            {
                return null;
            }

            string userName = null;
            UserLogin userLogin = GetUserLogin(entityKey, apiKey, hubContext);

            if (userLogin == null)
            {
                // Only local entities are queried directly, so a remote entity with no stored
                // record leaves the result null.
                if (!entity.AppEnvRef.InfraRef.IsRemoteInfra)
                {
                    Context entityContext = BTEntity.CreateContext(entityKey, hubContext, key => new Storage.AuthenticationDb(key, true));
                    CoreModule entityModule = CoreModule.GetCoreModule(entityContext);

                    userName = entityModule.GetUserNameFromApiKey(apiKey);

                    if (!string.IsNullOrWhiteSpace(userName))
                    {
                        AddOrUpdate(entityKey, userName, apiKey, hubContext);
                    }
                }
            }
            else if (BTEntity.HasAcess(entity, userLogin, DataPermissionAccess.Read))
            {
                userName = userLogin.UserName;
            }

            return userName;
        }

        public static UserLogin GetUserLogin(string entityKey, string apiKey, Context hubContext)
        {
            ApiKeyCollection apiKeyMgr = new ApiKeyCollection(hubContext);

            Filter.Criteria criteria = new Filter.Criteria();
            criteria.Add(new Filter.Criterion(MultiEntitiesEnum.ApiKey, ApiKeyAttributes.EntityKey, entityKey));
            criteria.Add(new Filter.Criterion(MultiEntitiesEnum.ApiKey, ApiKeyAttributes.UserApiKey, apiKey));

            Status status = apiKeyMgr.Load(criteria);

            if (status != Status.OK)
            {
                return null;
            }

            // Only the first matching record is used, and the UserLogin is built from its UserId
            // in the hub context.
            ApiKey apiKeyInstance = apiKeyMgr.FirstOrDefault();

            if (apiKeyInstance == null)
            {
                return null;
            }

            return UserLoginCreator.Instance.Create(apiKeyInstance.UserId, hubContext);
        }

        /// <summary>
        /// Keeps one ApiKey record per entity and user: an existing record gets the new key,
        /// otherwise a new one is created. Returns USRNOTEXIST for an unknown user name and passes
        /// any failed load status through.
        /// </summary>
        public static Status AddOrUpdate(string entityKey, string userName, string apiKey, Context context)
        {
            var status = Status.NA;

            var user = Core.BusinessTools.BTUserLogin.FindByUserName(userName, false, context);

            if (user == null)
            {
                return Status.USRNOTEXIST;
            }

            var collection = new ApiKeyCollection(context);

            var criteria = new Filter.Criteria();
            criteria.Add(new Filter.Criterion(MultiEntitiesEnum.ApiKey, ApiKeyAttributes.EntityKey, entityKey));
            criteria.Add(new Filter.Criterion(MultiEntitiesEnum.ApiKey, ApiKeyAttributes.UserId, user.Id));

            status = collection.Load(criteria);

            if (status != Status.OK)
            {
                return status;
            }

            var obj = collection.FirstOrDefault() ?? new ApiKey(context) { EntityKey = entityKey, UserId = user.Id };
            obj.UserApiKey = apiKey;
            status = obj.Save();

            return status;
        }

    }
}
