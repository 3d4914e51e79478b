using System.Security;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.MultiEntities
{
    /// <summary>
    /// Connection details of a database server (host) or of an entity's database, as the
    /// IHostDBInfoStore / IEntityDBInfoStore keep them. The password is held encrypted by the
    /// PasswordEncryptor; DbUserPassword reads and writes it in clear.
    /// </summary>
    public class DBInfo
    {
        public int HostId { get; set; }

        public string Address { get; set; }

        public int Port { get; set; }

        public string DatabaseName { get; set; }

        public string DbUserName { get; set; }

        public string AsUser { get; set; }

        public string EncryptedDbUserPassword { get; set; }

        public SecureString DbUserPassword
        {
            get => EncryptedDbUserPassword == null ? null : Singleton<PasswordEncryptor>.Instance.DecryptPassword(EncryptedDbUserPassword).ToSecureString();
            set => EncryptedDbUserPassword = value == null ? null : Singleton<PasswordEncryptor>.Instance.EncryptPassword(value.ToPlainTextString());
        }
    }
}
