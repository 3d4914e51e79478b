/*
 * Holds the current user name, an entity key, a service API key and a RemoveCurrentUserAccess
 * flag.
 */
namespace OBVATO.WebApi.Client
{
    public class RemoveOwnerForm
    {
        public string CurrentUserName { get; set; }
        public bool RemoveCurrentUserAccess { get; set; }
        public string EntityKey { get; set; }
        public string ServiceApiKey { get; set; }
    }
}
