/*
 * Describes version 1.10 of the business schema as a step on top of 1.9. The constructor registers
 * the business.stenography table and hands RegisterTable the BuildStenographyMapping method, which
 * fills the mapper with that table's columns. BuildCreateQuery returns only this version's table
 * and data fragments.
 */
using System;
using OBVATO.Core.DataAccess.Schema.Business;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;
using Newtonsoft.Json.Linq;

namespace OBVATO.Core.DataAccess
{
    internal class DABusinessSchema_1_10 : DABusinessSchema_1_9
    {
        public DABusinessSchema_1_10(DbStorage storage) : this(new Version(1, 10), storage) { }
        /// <summary>
        /// Subclasses call this overload with their own higher version, so the version given here
        /// is passed up through each base constructor. The business chain takes version first and
        /// storage second.
        /// </summary>
        public DABusinessSchema_1_10(Version version, DbStorage storage) : base(version, storage)
        {
            RegisterTable(BusinessEntity.Stenography, "business.stenography",
                          BuildStenographyMapping);
        }

        protected override QueryBuilder BuildCreateQuery()
        {
            // Base.BuildCreateQuery is not called, so the result holds only the 1.10 fragments.
            // The table fragment is appended before the data fragment.
            QueryBuilder result = Storage.CreateQueryBuilder()
                                  + BusinessSchemaRes_1_10.tables
                                  + BusinessSchemaRes_1_10.data;

            return result;
        }

        protected virtual void BuildStenographyMapping(StorageAttributesMapper mapper)
        {
            // The id comes first, then the shared tracking and lifetime columns. The stenography
            // columns are added last: code, definition_id and login_id.
            mapper.AddMapping(StandardAttributes.Id, "id");
            AddTrackingMappings(mapper);
            AddLifetimeMappings(mapper);
            mapper.AddMapping(StenographyAttributes.Code, "code");
            mapper.AddMapping(StenographyAttributes.DefinitionId, "definition_id");
            mapper.AddMapping(StenographyAttributes.UserLoginId, "login_id");
        }
        #region -- Log --
        private Logger m_logger = null;
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DABusinessSchema_1_10");
                }
                return m_logger;
            }
        }
        #endregion
    }
}
