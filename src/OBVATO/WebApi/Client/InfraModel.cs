/*
 * Plain settable data holder for an infra record: id, name, key, a remote flag and a
 * SynchronizeApi string.
 */
namespace OBVATO.WebApi.Client
{
	public class InfraModel
    {
        public InfraModel() { }

        public int Id { get; set; }
        public string Name { get; set; }
        public string Key { get; set; }
        public bool IsRemoteInfra { get; set; }
        public string SynchronizeApi { get; set; }
    }
}
