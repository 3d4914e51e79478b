/*
 * Plain data holder with email, entity key and service API key.
 */
namespace OBVATO.WebApi.Client
{
    public class AccountUnregisterForm
    {
        public string Email { get; set; }
        public string EntityKey { get; set; }
        public string ServiceApiKey { get; set; }
    }
}
