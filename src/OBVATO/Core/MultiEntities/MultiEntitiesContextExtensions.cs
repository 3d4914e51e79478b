using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;

namespace OBVATO.Core.MultiEntities
{
    public static partial class MultiEntitiesContextExtensions
    {
        public const string c_IsEnvServiceContext = "IsEnvServiceContext";

        /// <summary>
        /// The multi-entities configuration the context carries; null outside a multi-entities
        /// context.
        /// </summary>
        public static MultiEntitiesConfig GetMultiEntitiesConfig(this Context context)
        {
            return context?[Context.c_MultiEntitiesConfig] as MultiEntitiesConfig;
        }

        public static void SetMultiEntitiesConfig(this Context context, MultiEntitiesConfig config)
        {
            context[Context.c_MultiEntitiesConfig] = config;
        }

        /// <summary>
        /// Whether the context is the one of an environment service (flag "IsEnvServiceContext"):
        /// its multi-entities data is then reached through a context of the configuration.
        /// </summary>
        public static bool GetIsEnvServiceContext(this Context context)
        {
            return context?[c_IsEnvServiceContext] is bool isEnvService && isEnvService;
        }

        /// <summary>
        /// Whether the infra of this server (CurrentInfraKey of the configuration) is a remote
        /// one; null outside a multi-entities context or when that infra is not recorded.
        /// </summary>
        public static bool? GetIsRemoteInfra(this Context context)
        {
            string key = context.GetMultiEntitiesConfig()?.CurrentInfraKey;
            if (string.IsNullOrWhiteSpace(key))
                return null;

            Infra infra = new Infra(context);
            if (infra.Load(new Criterion(MultiEntitiesEnum.Infra, InfraAttributes.Key, key)) != Status.Success)
                return null;

            return infra.IsRemoteInfra;
        }
    }
}
