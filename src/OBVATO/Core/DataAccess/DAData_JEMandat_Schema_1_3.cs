/*
 * Defines Mandat data schema version 1.3. Its create query carries the 1.3 data resource, and its
 * mappings come unchanged from 1.2; the resource class comes from the Mandat schema namespace,
 * which is imported alongside the JE one.
 */
using OBVATO.Core.DataObjects;

using OBVATO.Core.DataAccess.Schema.Data.JE;
using OBVATO.Core.DataAccess.Schema.Data.Mandat;
using OBVATO.Core.Storage;

using OBVATO.Utilities.Logging;

using System;

namespace OBVATO.Core.DataAccess
{
    internal class DAData_JEMandat_Schema_1_3 : DAData_JEMandat_Schema_1_2
    {
        private Logger m_logger = null;

        /// <summary>
        /// Pins the version to 1.3 and forwards to the constructor that takes a version.
        /// </summary>
        public DAData_JEMandat_Schema_1_3( DbStorage storage )
            : this(new Version (1,3 ), storage )
        {
        }

        public DAData_JEMandat_Schema_1_3( Version version, DbStorage storage )
            : base( version, storage )
        {
        }

        protected override QueryBuilder BuildCreateQuery()
        {
            return this.Storage.CreateQueryBuilder() + Data_JEMandat_SchemaRes_1_3.data;
        }

        /// <summary>
        /// Created on first access and cached in m_logger.
        /// </summary>
        private Logger Log
        {
            get
            {
                if ( m_logger == null )
                {
                    m_logger = Logger.GetLogger( "OBVATO.Core.DataAccess.DAData_JEMandat_Schema_1_3" );
                }
                return m_logger;
            }
        }
    }
}
