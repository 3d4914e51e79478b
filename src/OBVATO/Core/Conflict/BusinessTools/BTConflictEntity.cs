/*
 * Looks up, creates and deletes conflict entity records, each identified by a registration key or
 * a name. Lookups build a single Criterion on the entity table and return null, or id 0, when
 * nothing usable comes back. Generate checks the context and then builds an unsaved, active
 * entity. Its key comes from GenerateRegistrationKey, which calls GetFromKey to reject keys that
 * are already taken.
 */
using OBVATO.Core.BusinessTools;
using OBVATO.Core.Conflict.DataAccess;
using OBVATO.Core.Conflict.DataObjects;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.MultiEntities.utils;
using OBVATO.Utilities;
using OBVATO.Utilities.Logging;
using System.Linq;

namespace OBVATO.Core.Conflict.BusinessTools
{
    public static class BTConflictEntity
    {
        /// <summary>
        /// Returns null on any status other than NoError, so a missing key and a failed load look
        /// the same to callers.
        /// </summary>
        public static ConflictEntity GetFromKey(string registrationKey, Context context)
        {
            var conflictEntity = new ConflictEntity(context);
            var criterion = new Criterion(
                    ConflictEntities.Entity
                    , ConflictEntityAttributes.RegistrationKey
                    , registrationKey);
            var response = conflictEntity.Load(criterion);
            if (response != Status.NoError)
            {
                return null;
            }
            return conflictEntity;
        }

        /// <summary>
        /// Reads only ids, not full entities. FirstOrDefault yields 0 when no entity has the key,
        /// and callers treat 0 as not found.
        /// </summary>
        public static int GetIdFromKey(string conflictRegistrationKey, Context context)
        {
            var conflictEntityCollection = new ConflictEntityCollection(context);
            var criterion = new Criterion(ConflictEntities.Entity
                , ConflictEntityAttributes.RegistrationKey
                , conflictRegistrationKey);
            var conflictEntityIds = conflictEntityCollection.GetIds(StandardAttributes.None
                , criterion);
            return conflictEntityIds.FirstOrDefault();
        }

        /// <summary>
        /// The entity is built in memory only and nothing here stores it. Each failed precondition
        /// logs an error and returns null.
        /// </summary>
        public static ConflictEntity Generate(Context context, string name = "")
        {
            if (context == null)
            {
                Log.Error("BTConflictEntity.Generate context is null.");
                return null;
            }
            if (!context.IsMultiDBEnvironment())
            {
                Log.Error("BTConflictEntity.Generate must be called in multi db environment.");
                return null;
            }
            // The context's entity key seeds the registration key, so a blank one stops
            // generation.
            if (string.IsNullOrWhiteSpace(context.GetEntityKey()))
            {
                Log.Error("BTConflictEntity.Generate must be called in multi db environment.");
                return null;
            }

            var conflictEntity = new ConflictEntity(context) { RegistrationKey = GenerateRegistrationKey(context), Name = name, IsActive = true };
            return conflictEntity;
        }

        public static Status DeleteEntityAndDependencies(int entityId, Context context)
        {
            // When the permission check fails, the delete is refused with AccessViolation before
            // any data access.
            var hasAccess = Singleton<PermissionManager>.Instance.HasAccess(-215, 4, context);

            if (!hasAccess)
                return Status.AccessViolation;

            DAConflictEntity da = new DAConflictEntity(context.Storage);
            return da.DeleteEntityAndDependencies(entityId);
        }

        public static bool CheckNameExists(string name, Context context)
        {
            // Relies on GetFromName returning null, so a failed load also reports the name as
            // absent.
            return GetFromName(name, context) != null;
        }

        public static ConflictEntity GetFromName(string name, Context context)
        {
            var entity = new ConflictEntity(context);
            var criterion = new Criterion(ConflictEntities.Entity, ConflictEntityAttributes.Name, name);
            var response = entity.Load(criterion);
            if (response != Status.NoError)
            {
                return null;
            }
            return entity;
        }

        /// <summary>
        /// Keeps generating keys until a lookup by the new key finds nothing. There is no retry
        /// limit, so the loop ends only once GetFromKey returns null.
        /// </summary>
        private static string GenerateRegistrationKey(Context context)
        {

            ConflictRegistrationKey key = null;
            do
            {
                key = ConflictRegistrationKey.Generate(context.GetEntityKey());
            } while (GetFromKey(key.ToString(), context) != null);
            return key.ToString();
        }
        /// <summary>
        /// Created on first use and cached in m_logger for later calls.
        /// </summary>
        private static Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("BTConflictEntity");
                }
                return m_logger;
            }
        }
        private static Logger m_logger;
    }
}
