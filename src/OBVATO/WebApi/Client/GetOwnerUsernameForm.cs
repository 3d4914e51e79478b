/*
 * Plain data holder with an entity key and a service API key.
 */
namespace OBVATO.WebApi.Client
{
    public class GetOwnerUsernameForm
    {
        public string EntityKey { get; set; }
        public string ServiceApiKey { get; set; }
    }
}
