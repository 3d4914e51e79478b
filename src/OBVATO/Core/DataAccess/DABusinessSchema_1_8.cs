/*
 * Defines version 1.8 of the business schema on top of 1.7. It registers the business.infobureau
 * table, adds an infobureau_id column to the employee mapping and supplies the 1.8 table fragment.
 * The constructor gives RegisterTable the BuildInfoBureauMapping method, which fills the mapper
 * with the id, tracking and bureau columns. The employee override extends the mapping inherited
 * from 1.7.
 */
using System;
using OBVATO.Core.DataAccess.Schema.Business;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataAccess
{
    internal class DABusinessSchema_1_8 : DABusinessSchema_1_7
    {

        public DABusinessSchema_1_8(DbStorage storage) : this(new Version(1, 8), storage) { }
        public DABusinessSchema_1_8(Version version, DbStorage storage) : base(version, storage) 
        {
            RegisterTable(BusinessEntity.InfoBureau, "business.infobureau",
                          BuildInfoBureauMapping);
        }

        protected override QueryBuilder BuildCreateQuery()
        {
            // Only the 1.8 table fragment is included; the 1.7 query is not chained in.
            QueryBuilder result = Storage.CreateQueryBuilder()
                                  + BusinessSchemaRes_1_8.tables;

            return result;
        }

        protected virtual void BuildInfoBureauMapping(StorageAttributesMapper mapper)
        {
            mapper.AddMapping(StandardAttributes.Id, "id");
            // Unlike the 1.9 and 1.10 tables, this mapping adds no lifetime columns; only the
            // tracking columns follow the id.
            AddTrackingMappings(mapper);
            mapper.AddMapping(InfoBureauAttributes.ActorId, "actor_id");
            mapper.AddMapping(InfoBureauAttributes.AddressId, "address_id");
            mapper.AddMapping(InfoBureauAttributes.CurrencyId, "currency_id");
            mapper.AddMapping(InfoBureauAttributes.Identifiant, "identifier");
        }

        protected override void BuildEmployeeMapping(StorageAttributesMapper mapper)
        {
            // The inherited employee columns are mapped first and infobureau_id is added after
            // them. Any later override that calls base therefore keeps both.
            base.BuildEmployeeMapping(mapper);
            mapper.AddMapping(EmployeeAttributes.InfoBureauId, "infobureau_id");
        }
        #region -- Log --
        private Logger m_logger = null;
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DABusinessSchema_1_8");
                }
                return m_logger;
            }
        }
        #endregion
    }
}
