/*
 * Holds both a template key and a template id, plus owner, entity name, partner entity id, a
 * service API key and optional start and end dates.
 */
using System;

namespace OBVATO.WebApi.Client
{
    public class CreateEntityFromTemplateForm
    {
        public string ServiceApiKey { get; set; }
        public string EntityTemplateKey { get; set; }
        public string OwnerUserName { get; set; }
        public string EntityName { get; set; }
        public string PartnerEntityId { get; set; }
        public DateTime? Start { get; set; }
        public DateTime? End { get; set; }
        public int EntityTemplateId { get; set; }
    }
}
