/*
 * Holds the current and new user names, an entity key, a redirect URL, a service API key and a
 * RemoveCurrentUserAccess flag.
 */
namespace OBVATO.WebApi.Client
{
    public class ChangeOwnerForm
    {
        public string CurrentUserName { get; set; }
        public string UserName { get; set; }
        public string RedirectURL { get; set; }
        public string EntityKey { get; set; }
        public string ServiceApiKey { get; set; }
        public bool RemoveCurrentUserAccess { get; set; }
    }
}
