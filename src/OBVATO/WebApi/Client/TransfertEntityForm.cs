/*
 * Holds an entity key, a target app environment key and a service API key; the rollback subclass
 * adds a source host id and a source app environment key.
 */
namespace OBVATO.WebApi.Client
{
    public class TransfertEntityForm
    {
        public string EntityKey { get; set; }
        public string TargetAppEnvKey { get; set; }
        public string ServiceApiKey { get; set; }
    }

    public class RollbackTransfertEntityForm : TransfertEntityForm
    {
        public int SourceHostId { get; set; }
        public string SourceAppEnvKey { get; set; }
    }
}
