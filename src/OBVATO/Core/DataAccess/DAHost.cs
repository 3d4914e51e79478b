using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using System.Linq;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to a host (a database server holding entities).
    /// </summary>
    public class DAHost : DataAccessBase
    {
        public DAHost(DbStorage storage)
            : base(MultiEntitiesEnum.Host, storage)
        {
        }

        /// <summary>
        /// The host of the infra that still accepts entities and holds the fewest; 0 when there
        /// is none.
        /// </summary>
        public int GetLessOccupiedHostId(int infraId)
        {
            QueryBuilder query = Storage.CreateQueryBuilder();
            query += "SELECT " + ColumnName(StandardAttributes.Id) + " FROM " + TableName;
            query += "WHERE " + ColumnName(TrackingAttributes.Deleted) + "=" + query.FormatParam(false, false);
            query += "AND " + ColumnName(HostAttributes.CanAddEntity) + "=" + query.FormatParam(true, false);
            query += "AND " + ColumnName(HostAttributes.InfraId) + "=" + query.FormatParam(infraId, false);
            query += "ORDER BY " + ColumnName(HostAttributes.NumEntities) + ", " + ColumnName(StandardAttributes.Id) + " LIMIT 1";

            int hostId = 0;
            DbStorageRef reference = Storage.NewReference();
            try
            {
                reference.Open();
                hostId = GetIds(query).FirstOrDefault();
                reference.Close();
            }
            catch (System.Exception ex)
            {
                reference.Close(ex);
            }
            return hostId;
        }
    }
}
