/*
 * Holds feature ids, a user name, an entity key and a service API key.
 */
namespace OBVATO.WebApi.Client
{
    public class GetPermissionsForm
    {
        public int[] FeatureIds { get; set; }
        public string UserName { get; set; }
        public string EntityKey { get; set; }
        public string ServiceApiKey { get; set; }
    }
}
