/*
 * Matter schema version 1.6 keeps every table and mapping from 1.5 and contributes an empty create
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
    public class DAMatterSchema_1_6 : DAMatterSchema_1_5
    {
        /// <summary>
        /// Fixes the version at 1.6.
        /// </summary>
        public DAMatterSchema_1_6(DbStorage storage) : this(storage, new Version(1, 6))
        {

        }

        public DAMatterSchema_1_6(DbStorage storage, Version version) : base(storage, version)
        {

        }

        /// <summary>
        /// Overridden so the 1.5 tables script is not inherited as this version's query.
        /// </summary>
        protected override QueryBuilder BuildCreateQuery() => Storage.CreateQueryBuilder();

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
