using System.Globalization;
using System.Linq;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities;
using OBVATO.Utilities.Helpers;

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

        /// <summary>
        /// The count of the users (distinct user codes) with an open session touched within the
        /// last expirationTimeout seconds (business.user_session); with checkForAppOnly, only the
        /// sessions of the applications that take a seat count (those that ProductID does not
        /// exclude from the access count).
        /// </summary>
        public static string BuildGetNumberOfActiveSessionQuery(int expirationTimeout, bool checkForAppOnly)
        {
            string query = "SELECT COUNT(DISTINCT lower(user_code)) FROM business.user_session"
                + " WHERE NOT deleted AND NOT COALESCE(closed, FALSE)"
                + " AND last_touch >= LOCALTIMESTAMP - " + expirationTimeout.ToString(CultureInfo.InvariantCulture) + " * INTERVAL '1 second'";
            string[] excluded = Singleton<ProductID>.Instance.GetExcludedFromAccessCountAppKeys();
            if (checkForAppOnly && excluded != null && excluded.Length > 0)
            {
                query += " AND (app_name IS NULL OR app_name NOT IN ("
                    + string.Join(", ", excluded.Select(x => "'" + x.Replace("'", "''") + "'")) + "))";
            }
            return query;
        }
    }
}
