/*
 * Reuses every EntityModel field as request data and adds a ServiceApiKey.
 */
namespace OBVATO.WebApi.Client
{
    public class SynchEntityForm : EntityModel
    {
        public string ServiceApiKey { get; set; }
    }
}
