/*
 * Reuses every AppEnvModel field as request data and adds a ServiceApiKey.
 */
namespace OBVATO.WebApi.Client
{
    public class SynchAppEnvForm : AppEnvModel
    {
        public string ServiceApiKey { get; set; }
    }
}
