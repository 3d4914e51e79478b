/*
 * Holds a user name, an entity key and a service API key.
 */
namespace OBVATO.WebApi.Client
{
    public class GrantAccessForm
    {
        public string UserName { get; set; }
        public string EntityKey { get; set; }
        public string ServiceApiKey { get; set; }
    }
}
