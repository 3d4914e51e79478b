/*
 * Holds an entity key, the current and new user names and a service API key.
 */
namespace OBVATO.WebApi.Client
{
    public class ChangeUserNameForm
    {
        public string EntityKey { get; set; }
        public string CurrentUserName { get; set; }
        public string NewUserName { get; set; }
        public string ServiceApiKey { get; set; }
    }
}
