/*
 * Extends BTEntity with two jobs: refreshing each entity's info metadata, which here is the
 * database size read from its host, and checking a user's permission on an entity.
 * RefreshEntitiesInfoMetadata walks the application environments of the current infra and their
 * entities, and shares one host context per host id across its calls to RefreshEntityInfoMetadata,
 * which saves the updated metadata on the entity. HasAccess asks the web API of the other infra
 * when the entity belongs there, and asks the local PermissionManager otherwise.
 */
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.MultiEntities.MetaData;
using OBVATO.Utilities;
using OBVATO.WebApi.Client;

namespace OBVATO.Core.MultiEntities.BusinessTools
{
    #region BTEntity

    public partial class BTEntity
    {
	    #region Methods
	    public static void RefreshEntitiesInfoMetadata(Context multiDBcontext)
        {
            var currentInfra = BTInfra.GetCurrentInfra(multiDBcontext);
            if (currentInfra == null)
            {
                // Without a current infra, nothing is refreshed.
                return;
            }
            AppEnvironmentCollection appEnvs = new AppEnvironmentCollection(multiDBcontext);
            appEnvs.Load(new Criterion(MultiEntitiesEnum.AppEnvironment, AppEnvironmentAttributes.InfraId,currentInfra.Id));
            // Cache of host contexts keyed by HostId, so entities on the same host reuse one
            // context; for example, ten entities on two hosts create only two contexts.
            Dictionary<int, Context> hostContexts = new Dictionary<int, Context>();
            foreach (AppEnvironment appEnv in appEnvs)
            {
                var entities = GetEntities(appEnv, false);
                foreach (Entity entity in entities)
                {
                    Context hostContext = null;
                    if (!hostContexts.TryGetValue(entity.HostId, out hostContext))
                    {
                        hostContext = BTHost.CreateContext(entity.HostId);
                        hostContexts[entity.HostId] = hostContext;
                    }
                    RefreshEntityInfoMetadata(entity, hostContext); 
                }
            } 
        }

        internal static EntityInfoMetadata RefreshEntityInfoMetadata(Entity entity, Context hostContext = null)
        {
            // Starts from the entity's stored metadata so that only DatabaseSize changes; a new
            // object is used when none is stored.
            EntityInfoMetadata entityInfoMetadata = entity.MetaDataCollection.GetData<EntityInfoMetadata>() ?? new EntityInfoMetadata();
            hostContext = hostContext ?? BTHost.CreateContext(entity.HostId);
            // The size falls back to 0 when the context is null.
            entityInfoMetadata.DatabaseSize = hostContext?.Storage.GetDBSize(entity.DatabaseName) ?? 0;
            entity.EntityInfoMetadata = entityInfoMetadata;
            entity.Save();
            return entityInfoMetadata;
        }

	    public static bool HasAccess(string userName, Entity entity, int featureId, int actionId)
		{
			bool bRet = false;
			try
			{
                // Compares the entity's infra key with the current infra key from the
                // configuration to choose remote or local checking.
                if (entity.AppEnvRef.InfraRef.Key != entity.Context.GetMultiEntitiesConfig().CurrentInfraKey)
                {
                    WebAPIClient apiClient = BTInfra.GetApiWebClient(entity.AppEnvRef.InfraRef);
                    if (apiClient == null)
                        return false;

                    var permissionsModel = ATEntityForServices.GetPermissions(apiClient,
                        new GetPermissionsForm() {EntityKey = entity.Key, UserName = userName, FeatureIds = new int[]{featureId}});

                    if (permissionsModel == null || permissionsModel.Permissions == null || !permissionsModel.Permissions.Any())
                        return false;

                    // Only one feature id was requested, so the first permission belongs to it,
                    // and actionId indexes its Accesses.
                    return permissionsModel.Permissions.First().Accesses[actionId];
                }

                // We have to create the context that will be somwhat similar to the context of the aimed user to get his permissions
                Context userContext = CreateContextForPermissions(userName, entity.Key, entity.Context);

				bRet = Singleton<PermissionManager>.Instance.HasAccess(featureId, actionId, userContext);
			}
			catch
			{
				// Any exception, including an actionId missing from Accesses, gives false.
				bRet = false;
			}
			return bRet;
		}
	    #endregion
    }
    #endregion
}
