/*
 * Plain settable data holder for a host: network address and port, a database user name with an
 * already-encrypted password, entity counter and flag fields, and an InfraId value.
 */
namespace OBVATO.WebApi.Client
{
	public class HostModel
    {
        public HostModel() { }

        public int Id { get; set; }
        public string Address { get; set; }
        public int Port { get; set; }
        public string DbUserName { get; set; }
        public string EncryptedDbUserPassword { get; set; }
        public string AsUser { get; set; }
        public bool CanAddEntity { get; set; }
        public int NumEntities { get; set; }
        public int InfraId { get; set; }
    }
}
