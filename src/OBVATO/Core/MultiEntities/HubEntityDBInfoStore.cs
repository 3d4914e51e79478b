/*
 * Implements the entity database-info store on top of entity records reached through BTEntity in
 * one context. Get copies an entity's host, database and credential fields into a DBInfo, and
 * Update copies them back onto the entity. Add only checks that the entity exists before
 * delegating to Update. A missing entity is logged as a warning and yields null or no change.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.MultiEntities.BusinessTools;
using OBVATO.Core.MultiEntities.Interface;
using OBVATO.Core.Types;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.MultiEntities
{
    public class HubEntityDBInfoStore : IEntityDBInfoStore
    {
        /// <summary>
        /// Same type name as HubHostDBInfoStore, so both hub stores report the same StoreType.
        /// </summary>
        public const string c_StoreTypeName = "HubInfoStore";
        public string StoreType => c_StoreTypeName;

        public HubEntityDBInfoStore(string multiDBConfigFile)
        {
            // Builds its own context from the multi-entities configuration file.
            m_Context = MultiEntitiesConfig.CreateContext(multiDBConfigFile, null);
        }

        public HubEntityDBInfoStore(OBVATO.Core.DataObjects.Context context)
        {
            m_Context = context;
        }

        public void Add(string entityKey, DBInfo dbInfo)
        {
            var entity = BTEntity.GetEntity(entityKey, m_Context);
            if (entity == null)
            {
                Log.Warn(entityKey + " should exist!");
                return;
            }
            Update(entityKey, dbInfo);
        }

        public void Delete(string entityKey)
        {
        }

        public DBInfo Get(string entityKey)
        {
            var entity = BTEntity.GetEntity(entityKey, m_Context);
            if (entity == null)
            {
                Log.Warn(entityKey + " should exist!");
                return null;
            }
            // Address and Port come from the entity's Host, and the password is returned only in
            // encrypted form.
            return new DBInfo()
            {
                HostId = entity.HostId,
                Address = entity.Host.Address,
                Port = entity.Host.Port,
                DatabaseName = entity.DatabaseName,
                DbUserName = entity.DbUserName,
                AsUser = entity.AsUser,
                EncryptedDbUserPassword = entity.EncryptedDbUserPassword
            };
        }

        public void Update(string entityKey, DBInfo dbInfo)
        {
            var entity = BTEntity.GetEntity(entityKey, m_Context);
            if (entity == null)
            {
                Log.Warn(entityKey + " should exist!");
                return;
            }

            // Only the host reference, database name, user, AsUser and password are written;
            // Address and Port in dbInfo are not applied, since Get reads them from the host
            // record.
            entity.HostId = dbInfo.HostId;
            entity.DatabaseName = dbInfo.DatabaseName;
            entity.DbUserName = dbInfo.DbUserName;
            entity.AsUser = dbInfo.AsUser;
            entity.DbUserPassword = dbInfo.DbUserPassword;
        }

        OBVATO.Core.DataObjects.Context m_Context;
        OBVATO.Utilities.Logging.Logger m_logger;
        private OBVATO.Utilities.Logging.Logger Log { get => m_logger ?? (m_logger = OBVATO.Utilities.Logging.Logger.GetLogger("HubEntityDBInfoStore")); }
    }
}
