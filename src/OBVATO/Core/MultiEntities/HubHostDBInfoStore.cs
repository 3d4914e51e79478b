/*
 * Stores database host connection data as Host records in a context created from the
 * multi-entities configuration file. Add saves a new Host and returns its Id, while Get, Update
 * and Delete load an existing host by Id through the HostCreator singleton. Get returns null and
 * Update changes nothing, each with a logged warning, when no host is found.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.MultiEntities.Interface;
using OBVATO.Core.Types;
using OBVATO.Utilities;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.MultiEntities
{
    public class HubHostDBInfoStore : IHostDBInfoStore
    {
        public const string c_StoreTypeName = "HubInfoStore";
        public string StoreType => c_StoreTypeName;

        public HubHostDBInfoStore(string multiDBConfigFile)
        {
            m_Context = MultiEntitiesConfig.CreateContext(multiDBConfigFile, null);
        }

        public int Add(DBInfo dbInfo)
        {
            var host = new Host(m_Context)
            {
                Address = dbInfo.Address,
                Port = dbInfo.Port,
                DbUserName = dbInfo.DbUserName,
                DbUserPassword = dbInfo.DbUserPassword,
                AsUser = dbInfo.AsUser,
            };
            // A non-Ok save throws instead of returning a status, so callers never receive an Id
            // for a host that failed to save.
            var status = host.Save();
            if (status != Status.Ok)
                throw new System.Exception("Unkown error!");
            
            return host.Id;
        }

        public void Delete(int hostId)
        {
            var host = Singleton<HostCreator>.Instance.Create(hostId, m_Context);
            host.Delete();
        }

        public DBInfo Get(int hostId)
        {
            var host = Singleton<HostCreator>.Instance.Create(hostId, m_Context);
            if (host == null)
            {
                Log.Warn($"{hostId} should exist!");
                return null;
            }
            // DatabaseName is not filled, since the host data copied here has none; the password
            // is returned only in encrypted form.
            return new DBInfo()
            {
                HostId = host.Id,
                Address = host.Address,
                Port = host.Port,
                DbUserName = host.DbUserName,
                AsUser = host.AsUser,
                EncryptedDbUserPassword = host.EncryptedDbUserPassword
            };
        }

        public void Update(int hostId, DBInfo dbInfo)
        {
            var host = Singleton<HostCreator>.Instance.Create(hostId, m_Context);
            if (host == null)
            {
                Log.Warn($"{hostId} should exist!");
                return;
            }

            // Address, port, user, AsUser and password are replaced from dbInfo; its DatabaseName
            // and HostId are ignored.
            host.Address = dbInfo.Address;
            host.Port = dbInfo.Port;
            host.DbUserName = dbInfo.DbUserName;
            host.AsUser = dbInfo.AsUser;
            host.DbUserPassword = dbInfo.DbUserPassword;
        }
        OBVATO.Core.DataObjects.Context m_Context;
        OBVATO.Utilities.Logging.Logger m_logger;
        private OBVATO.Utilities.Logging.Logger Log { get => m_logger ?? (m_logger = OBVATO.Utilities.Logging.Logger.GetLogger("HubHostDBInfoStore")); }
    }
}
