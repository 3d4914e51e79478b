/*
 * Holds a name, an app environment key, an owner and a service API key, plus nullable ids for
 * host, edition, clone source and JZ initialization that default to null.
 */
namespace OBVATO.WebApi.Client
{
    public class InitializeEntityForm
    {
        public string Name { get; set; }
        public string AppEnvKey { get; set; }
        public int? HostId { get; set; }
        public int? EditionId { get; set; }
        public string Owner { get; set; }
        public int? CloneFromEntityId { get; set; }
        public string ServiceApiKey { get; set; }
        public int? InitializeJZForEntityId { get; set; }
    }
}
