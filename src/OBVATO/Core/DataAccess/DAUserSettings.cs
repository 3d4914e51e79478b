using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to the settings of each login (base.user_settings).
    /// </summary>
    internal class DAUserSettings : DataAccessBase
    {
        public DAUserSettings(DbStorage storage)
            : base(BaseEntity.UserSettings, storage)
        {
        }

        /// <summary>
        /// Copies the settings of one login to another (0 holds the template settings); a key the
        /// other login has already is replaced.
        /// </summary>
        public Status CopyUserSettings(int fromUserId, int toUserId)
        {
            string user = ColumnName(UserSettingsAttributes.UserId);
            string key = ColumnName(UserSettingsAttributes.Key);
            string value = ColumnName(UserSettingsAttributes.Value);

            QueryBuilder query = Storage.CreateQueryBuilder();
            query += "DELETE FROM " + TableName;
            query += "WHERE " + user + " = " + query.FormatParam(toUserId);
            query += "  AND " + key + " IN (SELECT " + key + " FROM " + TableName + " WHERE " + user + " = " + query.FormatParam(fromUserId) + ");";
            query += "INSERT INTO " + TableName + " (" + user + ", " + key + ", " + value + ")";
            query += "SELECT " + query.FormatParam(toUserId) + ", " + key + ", " + value;
            query += "FROM " + TableName;
            query += "WHERE " + user + " = " + query.FormatParam(fromUserId);

            return ExecuteNonQuery(query);
        }
    }
}
