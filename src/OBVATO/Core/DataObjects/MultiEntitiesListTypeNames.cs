/*
 * Holds the list type name string for application environment names.
 */
namespace OBVATO.Core.DataObjects
{
    public static class MultiEntitiesListTypeNames
    {
        public const string AppEnvName = "env_app_name";
    }
}
