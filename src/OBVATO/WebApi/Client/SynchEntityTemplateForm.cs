/*
 * Reuses every EntityTemplateModel field as request data and adds a ServiceApiKey.
 */
namespace OBVATO.WebApi.Client
{
    public class SynchEntityTemplateForm : EntityTemplateModel
    {
        public string ServiceApiKey { get; set; }
    }
}
