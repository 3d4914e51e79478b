/*
 * Matter schema version 1.7 appends its tables script and maps the matter's last account statement
 * notice to a new column.
 */
using OBVATO.Core.DataAccess.Schema;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Serializers;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Helpers;
using OBVATO.Utilities.Logging;
using System;
using OBVATO.Core.DataAccess.Schema.Matter;

namespace OBVATO.Core.DataAccess
{
    public class DAMatterSchema_1_7 : DAMatterSchema_1_6
    {
        /// <summary>
        /// Fixes the version at 1.7. Versions 1.8 and 1.9 pass theirs through the second
        /// constructor.
        /// </summary>
        public DAMatterSchema_1_7(DbStorage storage) : this(storage, new Version(1, 7))
        {

        }

        public DAMatterSchema_1_7(DbStorage storage, Version version) : base(storage, version)
        {

        }

        /// <summary>
        /// Only the 1.7 tables script; earlier versions' scripts are not included.
        /// </summary>
        protected override QueryBuilder BuildCreateQuery() => Storage.CreateQueryBuilder() + MatterSchemaRes_1_7.tables;

        protected override void BuildMatterMapping(StorageAttributesMapper mapper)
        {
            // The base chain maps every earlier matter column before last_account_statement_notice
            // is added.
            base.BuildMatterMapping(mapper);
            mapper.AddMapping(MatterAttributes.LastAccountStatementNotice, "last_account_statement_notice");
        }

        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAMatterSchema_1_6");
                }

                return m_logger;
            }
        }
        private Logger m_logger;

        
    }
}
