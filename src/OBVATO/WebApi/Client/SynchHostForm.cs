/*
 * Reuses every HostModel field as request data and adds a ServiceApiKey.
 */
namespace OBVATO.WebApi.Client
{
    public class SynchHostForm : HostModel
    {
        public string ServiceApiKey { get; set; }
    }
}
