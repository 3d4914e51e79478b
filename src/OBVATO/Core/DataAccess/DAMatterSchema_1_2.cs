/*
 * Matter schema version 1.2 keeps every table and mapping from 1.1 and contributes an empty create
 * query.
 */
using OBVATO.Core.DataAccess.Schema;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Serializers;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Helpers;
using OBVATO.Utilities.Logging;
using System;

namespace OBVATO.Core.DataAccess
{
    public class DAMatterSchema_1_2 : DAMatterSchema_1_1
    {
        /// <summary>
        /// Fixes the version at 1.2.
        /// </summary>
        public DAMatterSchema_1_2(DbStorage storage) : this(storage, new Version(1, 2))
        {

        }

        public DAMatterSchema_1_2(DbStorage storage, Version version) : base(storage, version)
        {

        }

        /// <summary>
        /// Overridden so that the 1.1 scripts are not inherited as this version's query. The result
        /// is a builder with nothing appended.
        /// </summary>
        protected override QueryBuilder BuildCreateQuery() => Storage.CreateQueryBuilder();

        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAMatterSchema_1_2");
                }

                return m_logger;
            }
        }
        private Logger m_logger;
    }
}
