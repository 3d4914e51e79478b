using OBVATO.Core.DataObjects;

namespace OBVATO.Core.MultiEntities
{
    public static partial class MultiEntitiesContextExtensions
    {
        /// <summary>
        /// The application environment of the context (its AppEnvironmentKey), read where the
        /// multi-entities data is: through a context of the configuration from an entity's or an
        /// environment service's context, else in the context itself. Null without a key.
        /// </summary>
        public static AppEnvironment GetAppEnvironment(this Context context)
        {
            string key = context.GetAppEnvironmentKey();
            if (string.IsNullOrWhiteSpace(key))
                return null;

            MultiEntitiesConfig config = context.GetMultiEntitiesConfig();
            bool elsewhere = config != null && (context.GetIsEnvServiceContext() || !string.IsNullOrEmpty(context.GetEntityKey()));
            return BusinessTools.BTAppEnvironment.GetByKey(key, elsewhere ? config.CreateContext() : context);
        }
    }
}
