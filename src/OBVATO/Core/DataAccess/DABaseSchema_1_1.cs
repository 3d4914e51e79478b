/*
 * Defines the 1.1 revision of the base schema as a subclass of the 1.0 one. It keeps that schema's
 * behaviour except for the creation query, which holds only the 1.1 tables resource appended to an
 * empty builder obtained from the storage.
 */
using System;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DataAccess.Schema.Base;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;
namespace OBVATO.Core.DataAccess
{
    internal class DABaseSchema_1_1 : DABaseSchema_1_0
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="storage"></param>
        public DABaseSchema_1_1(DbStorage storage) : base(storage, new Version(1, 1))
        {
        }
        /// <summary>
        /// Lets a later revision pass its own version while still reusing this class's creation
        /// query.
        /// </summary>
        public DABaseSchema_1_1(DbStorage storage, Version version)
            : base(storage, version)
        {
        }

        /// <summary>
        /// Create the query to build th schema tree
        /// </summary>
        /// <returns></returns>
        protected override QueryBuilder BuildCreateQuery()
        {
            // Get the schema creation query
            QueryBuilder result = Storage.CreateQueryBuilder() +
                    BaseSchemaRes_1_1.tables;

            return result;
        }


        #region Properties

        private Logger Log => m_logger ?? (m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DABaseSchema_1_1"));
        private Logger m_logger = null;
        #endregion

    }
}
