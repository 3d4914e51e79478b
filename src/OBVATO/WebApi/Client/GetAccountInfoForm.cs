/*
 * Plain data holder with a user name and a service API key.
 */
namespace OBVATO.WebApi.Client
{
    public class GetAccountInfoForm
    {
        public string UserName { get; set; }
        public string ServiceApiKey { get; set; }
    }
}
