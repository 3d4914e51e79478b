/*
 * Plain data holder pairing a user name with a service API key.
 */
namespace OBVATO.WebApi.Client
{
    public class AccountExistsForm
    {
        public string UserName { get; set; }
        public string ServiceApiKey { get; set; }
    }
}
