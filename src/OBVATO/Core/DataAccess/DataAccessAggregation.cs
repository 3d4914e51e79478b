using System;
using System.Data;
using System.Data.Common;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Read-only data access for one row of aggregates (sums, counts) over the rows that match
    /// criteria. Subclasses write the SELECT in BuildLoadQuery; its result columns are named after
    /// the attribute enum with the alias prefix, as DataAccessReadOnly maps them.
    /// </summary>
    public abstract class DataAccessAggregation : DataAccessReadOnly
    {
        private Logger m_logger;

        protected DataAccessAggregation(DbStorage storage, string aliasPrefix, Type attributeType)
            : base(storage, aliasPrefix, attributeType)
        {
        }

        protected abstract QueryBuilder BuildLoadQuery(ICriteria criteria);

        /// <summary>
        /// Reads the first row of the aggregate query into attributes; NotFound when the query
        /// gives no row. Failures come back as the storage's status of the exception.
        /// </summary>
        public virtual Status Load(ICriteria criteria, JCAttributeCollection attributes)
        {
            Status status = Status.Success;
            using (MethodLogger ml = LoggerHelper.CreateMethodLogger(Log, "Load"))
            {
                try
                {
                    using (DbCommand command = Storage.CreateCommand())
                    {
                        command.CommandType = CommandType.Text;
                        command.CommandText = BuildLoadQuery(criteria).CommandText;
                        using (DbDataReader reader = command.ExecuteReader())
                        {
                            if (reader.Read())
                                ReadRecord(reader, AttributeMappings, attributes);
                            else
                                status = Status.NotFound;
                        }
                    }
                }
                catch (Exception e)
                {
                    ml.Error("an exception occurred when trying to load aggregates. {0}", e.Message);
                    status = Storage.GetStatus(e);
                }
            }
            return status;
        }

        private Logger Log
        {
            get
            {
                if (m_logger == null)
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DataAccessAggregation");
                return m_logger;
            }
        }
    }
}
