using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to the log of the attributions of matters to actors
    /// (juris_mandat.attribution_log): one row of its table per object.
    /// </summary>
    internal class DAAttributionLog : DataAccessBase
    {
        public DAAttributionLog(DbStorage storage)
            : base(JurisMandatEntity.AttributionLog, storage)
        {
        }

        /// <summary>
        /// For each of these actors that was ever given a matter, the time of its last attribution
        /// (deleted log rows left out). The storage must be open.
        /// </summary>
        public IEnumerable<Tuple<int, DateTime>> GetLastAttributionTimestamps(IEnumerable<int> actorIds)
        {
            List<Tuple<int, DateTime>> result = new List<Tuple<int, DateTime>>();
            int[] ids = actorIds == null ? new int[0] : actorIds.Distinct().ToArray();
            if (ids.Length == 0)
                return result;

            string actor = ColumnName(AttributionLogAttributes.ActorId);
            string assignedOn = ColumnName(AttributionLogAttributes.AssignedOn);
            using (DbCommand command = Storage.CreateCommand())
            {
                command.CommandType = CommandType.Text;
                command.CommandText = "SELECT " + actor + ", MAX(" + assignedOn + ") FROM " + TableName
                    + " WHERE " + actor + " = ANY(@ids) AND NOT " + ColumnName(TrackingAttributes.Deleted) + " AND " + assignedOn + " IS NOT NULL"
                    + " GROUP BY " + actor;
                DbParameter parameter = command.CreateParameter();
                parameter.ParameterName = "ids";
                parameter.Value = ids;
                command.Parameters.Add(parameter);
                using (DbDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        result.Add(Tuple.Create(reader.GetInt32(0), reader.GetDateTime(1)));
                    }
                }
            }
            return result;
        }
    }
}
