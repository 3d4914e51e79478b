/*
 * Manages pending-access records that link a login name to an entity id. The public Get lists
 * every record for a login name. Add and Remove each handle one login-and-entity pair: Add first
 * counts matching rows through AlreadyExists and skips saving when one is found, while Remove
 * loads the matching rows through the private Get overload and deletes them together. Login names
 * match ignoring case and entity ids match exactly. Public Get throws on bad input, whereas Add
 * and Remove return FAILED_PARAMETERS instead.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Utilities;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.MultiEntities.BusinessTools {

    public class BTPendingAccess {
        private static Logger m_logger = null;

        /// <summary>
        /// Check throws when the context is missing or the email is blank. The lookup spans all
        /// entities and ignores case, so login names that differ only in letter case load the same
        /// rows.
        /// </summary>
        public static PendingAccessCollection Get(string email, Context multiDBcontext) {
            Preconditions
                .Create()
                .Requires(multiDBcontext != null, "context is not defined!")
                .Requires(!string.IsNullOrWhiteSpace(email), "email is not defined!")
                .Check();
            PendingAccessCollection pendingAccesses = new PendingAccessCollection(multiDBcontext);
            pendingAccesses.Load(
                new Criterion(
                    MultiEntitiesEnum.PendingAccess,
                    PendingAccessAttributes.LoginName,
                    email,
                    Criterion.Operators.EqualsToIgnoreCase),
                0,
                0);
            return pendingAccesses;
        }

        /// <summary>
        /// A pair that already has a record yields OK without a second save. Otherwise the new
        /// record's Save status is returned. An entityId of zero or below fails the precondition
        /// and returns FAILED_PARAMETERS.
        /// </summary>
        public static Status Add(string email, int entityId, Context multiDBContext) {
            if (!Preconditions.Create().Requires(multiDBContext != null, "multiDBContext is not defined!")
                                         .Requires(!string.IsNullOrWhiteSpace(email), "email is not defined!")
                                         .Requires(entityId > 0, "entity is not defined!")
                                         .CheckNoThrowException()) {
                return Status.FAILED_PARAMETERS;
            }
            if (AlreadyExists(email, entityId, multiDBContext)) {
                return Status.OK;
            }

            PendingAccess pendingAccess = new PendingAccess(multiDBContext);
            pendingAccess.LoginName = email;
            pendingAccess.EntityId = entityId;
            return pendingAccess.Save();
        }

        /// <summary>
        /// Removing a pair that has no record is not treated as an error and returns OK. When rows
        /// match, the whole loaded collection is deleted in one call and that call's status is
        /// returned.
        /// </summary>
        public static Status Remove(string email, int entityId, Context multiDBContext) {
            if (!Preconditions.Create().Requires(multiDBContext != null, "multiDBContext is not defined!")
                                         .Requires(!string.IsNullOrWhiteSpace(email), "email is not defined!")
                                         .Requires(entityId > 0, "entity is not defined!")
                                         .CheckNoThrowException()) {
                return Status.FAILED_PARAMETERS;
            }
            Status status = Status.OK;
            PendingAccessCollection pendingAccesses = Get(email, entityId, multiDBContext);
            if (pendingAccesses.Count > 0) {
                return pendingAccesses.Delete();
            }
            return status;
        }

        /// <summary>
        /// QueryCount only counts matching rows and loads none of them. Both criteria are joined
        /// with AND, so a row counts only when its login name matches ignoring case and its entity
        /// id matches exactly.
        /// </summary>
        private static bool AlreadyExists(string email, int entityId, Context multiDBContext) {
            PendingAccessCollection pendingAccesses = new PendingAccessCollection(multiDBContext);

            Criteria criteria = new Criteria();
            criteria.Add(
                new Criterion(
                    MultiEntitiesEnum.PendingAccess,
                    PendingAccessAttributes.LoginName,
                    email,
                    Criterion.Operators.EqualsToIgnoreCase),
                    Criteria.LogicalOperartors.AND);

            criteria.Add(
                new Criterion(
                    MultiEntitiesEnum.PendingAccess,
                    PendingAccessAttributes.EntityId,
                    entityId,
                    Criterion.Operators.EqualsTo),
                    Criteria.LogicalOperartors.AND);

            return pendingAccesses.QueryCount(criteria) > 0;
        }

        /// <summary>
        /// Builds the same two criteria as AlreadyExists but loads the matching rows. The two must
        /// stay in step so that Add's existence check and Remove's deletion agree on which records
        /// form a pair.
        /// </summary>
        private static PendingAccessCollection Get(string email, int entityId, Context multiDBcontext) {
            PendingAccessCollection pendingAccesses = new PendingAccessCollection(multiDBcontext);

            Criteria criteria = new Criteria();
            criteria.Add(
                new Criterion(
                    MultiEntitiesEnum.PendingAccess,
                    PendingAccessAttributes.LoginName,
                    email,
                    Criterion.Operators.EqualsToIgnoreCase),
                Criteria.LogicalOperartors.AND);

            criteria.Add(
                new Criterion(
                    MultiEntitiesEnum.PendingAccess,
                    PendingAccessAttributes.EntityId,
                    entityId,
                    Criterion.Operators.EqualsTo),
                Criteria.LogicalOperartors.AND);

            pendingAccesses.Load(criteria, 0, 0);
            return pendingAccesses;
        }

        /// <summary>
        /// The logger is created on first access and cached in m_logger, so later reads return the
        /// same instance.
        /// </summary>
        private static Logger Log {
            get {
                if (m_logger == null) m_logger = Logger.GetLogger("BTPendingAccess");
                return m_logger;
            }
        }
    }
}
