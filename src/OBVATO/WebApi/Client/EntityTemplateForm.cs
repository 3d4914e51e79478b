/*
 * Holds a template name, an active flag, a partner entity id, an entity key and a service API key.
 */
namespace OBVATO.WebApi.Client
{
    public class EntityTemplateForm
    {
        public string Name { get; set; }
        public bool IsActive { get; set; }
        public string PartnerEntityId { get; set; }
        public string EntityKey { get; set; }
        public string ServiceApiKey { get; set; }
    }
}
