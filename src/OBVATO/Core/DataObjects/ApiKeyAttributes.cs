/*
 * Two enums give explicit numbers to the attributes of API keys and application environments, such
 * as the InfraId that BTEntity filters environments by.
 */
namespace OBVATO.Core.DataObjects
{
    public enum ApiKeyAttributes
    {
        UserApiKey = 0,
        EntityKey = 1,
        UserId = 2
    }

    public enum AppEnvironmentAttributes
    {
        NameId = 0,
        AppEnvKey = 1,
        AppRootUrl = 2,
        ApiRootUrl = 3,
        AppEnvState = 4,
        GedRootPath = 5,
        ServiceDatabaseName = 6,
        ConfigRootPath = 7,
        DependentUrls = 8,
        AppVersion = 9,
        SupportScheduledUpdates = 10,
        InfraId = 11
    }
}
