/*
 * Reuses every InfraModel field as request data and adds a ServiceApiKey.
 */
namespace OBVATO.WebApi.Client
{
    public class SynchInfraForm : InfraModel
    {
        public string ServiceApiKey { get; set; }
    }
}
