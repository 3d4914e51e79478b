using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;
using System;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Base schema 1.18 adds a classification item column to the number expression mapping.
    /// </summary>
    internal class DABaseSchema_1_18 : DABaseSchema_1_17
    {

        #region Constructors

        public DABaseSchema_1_18(DbStorage storage) : this(storage, new Version(1, 18))
        {
        }

        public DABaseSchema_1_18(DbStorage storage, Version version) : base(storage, version)
        {
        }

        #endregion

        /// <summary>
        /// Create the database.
        /// </summary>
        /// <returns>The database definition, as defined in the schema source folder.</returns>
        protected override QueryBuilder BuildCreateQuery()
        {
            return (Storage.CreateQueryBuilder() + Schema.Base.BaseSchemaRes_1_18.tables);
        }

        /// <summary>
        /// Adds the classification item and the rank to the number expression mapping.
        /// </summary>
        protected override void BuildNumberExpressionMapping(StorageAttributesMapper mapper)
        {
            // The base mappings are added first, so this version only adds its new columns on top
            // of them.
            base.BuildNumberExpressionMapping(mapper);
            mapper.AddMapping(NumberExpressionAttributes.ClassificationItemId, ("classification_item_id"));
            mapper.AddMapping(NumberExpressionAttributes.Rank, "rank");
        }

        #region Logging

        private Logger m_logger;
        private Logger Log
        {
            get
            {
                if (m_logger == null) m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DABaseSchema_1_18");
                return m_logger;
            }
        }

        #endregion
    }
}
