using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Logging;
using System;
using System.Data.Common;


namespace OBVATO.Core.DataAccess.Schema
{
    using DataObjects;

    /// <summary>
    /// Data access for data for corporate entities 2
    /// </summary>
    internal class DADataCorporateSchema2_1_0 : DASchema
    {
        /// <summary>
        /// Name of the schema
        /// </summary>
        public const string c_name = "business\\corporate2";
       
        /// <summary>
        /// Created on first use by Log.
        /// </summary>
        Logger m_logger = null;

        /// <summary>
        /// default version
        /// </summary>
        public DADataCorporateSchema2_1_0(Storage.DbStorage storage) : this(new Version(1, 0), storage) { }

        /// <summary>
        /// Constructor for use by Like task
        /// </summary>
        public DADataCorporateSchema2_1_0(Version version, Storage.DbStorage storage) : base(typeof(CorporateEntities), c_name, version, storage)
        {
        }

        /// <summary>
        /// Returns an empty builder, so creating this schema runs no statements.
        /// </summary>
        protected override QueryBuilder BuildCreateQuery()
        {
           return Storage.CreateQueryBuilder();
        }

        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("JC.Core.DataAccess.DADataCorporateSchema2_1_0");
                }
                return m_logger;
            }
        }
    }
}
