/*
 * Holds a target app environment key, entity ids and a service API key.
 */
namespace OBVATO.WebApi.Client
{
    public class ChangeEnvironmentForServiceForm
    {   
        public string TargetAppEnvKey { get; set; }
        public int[] EntityIds { get; set; }
        public string ServiceApiKey { get; set; }
    }
}
