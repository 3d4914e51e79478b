/*
 * Describes schema version 1.10 as a step after 1.9. Its create query carries only the 1.10 table
 * script from the resource, not the scripts of earlier versions. The number-expression and
 * sequence-definition mappings each keep the inherited mappings and add the infobureau_id column.
 */
using System;

using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Core.Validators;

using OBVATO.Core.DataAccess.Schema.Base;

using OBVATO.Core.Utils;

using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataAccess
{
    internal class DABaseSchema_1_10 : DABaseSchema_1_9
    {
        /// <summary>
        /// Without an explicit version the schema reports itself as 1.10; subclasses pass their own
        /// version through the second constructor.
        /// </summary>
        public DABaseSchema_1_10(DbStorage storage) : this(storage, new Version(1, 10))
        { }

        public DABaseSchema_1_10(DbStorage storage, Version version) : base(storage, version)
        { }
		
        protected override QueryBuilder BuildCreateQuery()
        {
            QueryBuilder query;

            query = Storage.CreateQueryBuilder();

            // Number Expressions
			query += BaseSchemaRes_1_10.tables;

            return query;
        }

		protected override void BuildNumberExpressionMapping(StorageAttributesMapper mapper)
		{
			// Base mappings are added first, so the new column extends the 1.9 mapping rather than
			// replacing it.
			base.BuildNumberExpressionMapping(mapper);
			mapper.AddMapping(NumberExpressionAttributes.InfoBureauId, "infobureau_id");
		}

		protected override void BuildSequenceDefMapping(StorageAttributesMapper mapper)
		{
			base.BuildSequenceDefMapping(mapper);
			mapper.AddMapping(SequenceDefAttributes.InfoBureauId, "infobureau_id");
		}

        #region Logging ------------------------------------------------

        private Logger m_logger;

        private Logger Log
        {
            get
            {
                if (m_logger == null)
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DABaseSchema_1_10");

                return m_logger;
            }
        }

        #endregion
    }
}
