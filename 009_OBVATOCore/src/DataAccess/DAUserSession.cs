using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to the sessions of the logins (business.user_session).
    /// </summary>
    internal class DAUserSession : DataAccessBase
    {
        public DAUserSession(DbStorage storage)
            : base(CoreLoginEntity.UserSession, storage)
        {
        }

        /// <summary>
        /// Closes the open sessions not touched for more than the given number of seconds.
        /// </summary>
        public Status CloseExpiredSessions(long expirationInSeconds)
        {
            string closed = ColumnName(UserSessionAttributes.Closed);

            QueryBuilder query = Storage.CreateQueryBuilder();
            query += "UPDATE " + TableName;
            query += "SET " + closed + " = " + query.FormatParam(true);
            query += "WHERE NOT COALESCE(" + closed + ", " + query.FormatParam(false) + ")";
            query += "  AND " + ColumnName(UserSessionAttributes.LastTouch) + " < LOCALTIMESTAMP - " + query.FormatParam(expirationInSeconds) + " * INTERVAL '1 second'";

            return ExecuteNonQuery(query);
        }
    }
}
