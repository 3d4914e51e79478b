/*
 * Defines version 1.9 of the business schema over 1.8. It registers the business.colleague table
 * with its column mapping and supplies the 1.9 table and data fragments. The mapping combines the
 * shared id, tracking and lifetime columns with a rank column and three id columns.
 */
using System;
using OBVATO.Core.DataAccess.Schema.Business;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;
using Newtonsoft.Json.Linq;

namespace OBVATO.Core.DataAccess
{
    internal class DABusinessSchema_1_9 : DABusinessSchema_1_8
    {
        public DABusinessSchema_1_9(DbStorage storage) : this(new Version(1, 9), storage) { }
        public DABusinessSchema_1_9(Version version, DbStorage storage) : base(version, storage) 
        {
            RegisterTable(BusinessEntity.Colleague, "business.colleague",
                          BuildColleagueMapping);
        }

        protected override QueryBuilder BuildCreateQuery()
        {
            // Only the 1.9 fragments are returned, tables ahead of data; the 1.8 query is not
            // chained in.
            QueryBuilder result = Storage.CreateQueryBuilder()
                                  + BusinessSchemaRes_1_9.tables
                                  + BusinessSchemaRes_1_9.data;

            return result;
        }

        protected virtual void BuildColleagueMapping(StorageAttributesMapper mapper)
        {
            mapper.AddMapping(StandardAttributes.Id, "id");
            AddTrackingMappings(mapper);
            AddLifetimeMappings(mapper);
            // The rank column is keyed by RankAttributes.Rank rather than by a ColleagueAttributes
            // member. The three id columns that follow all come from ColleagueAttributes.
            mapper.AddMapping(RankAttributes.Rank, "rank");
            mapper.AddMapping(ColleagueAttributes.ColleagueOfId, "colleague_of_id");
            mapper.AddMapping(ColleagueAttributes.EmployeeId, "employee_id");
            mapper.AddMapping(ColleagueAttributes.RoleId, "role_id");
        }

        #region -- Log --
        private Logger m_logger = null;
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DABusinessSchema_1_9");
                }
                return m_logger;
            }
        }
        #endregion
    }
}
