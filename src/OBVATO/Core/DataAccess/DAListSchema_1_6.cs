/*
 * List schema 1.6 extends 1.5 by one column on each of two entities. Classification definitions
 * gain can_be_managed, and classification items gain based_on_system_id. Both mapping overrides
 * call their base first, and the create script comes from the 1.6 tables resource.
 */
using OBVATO.Core.DataAccess.Schema.List;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;
using System;

namespace OBVATO.Core.DataAccess
{
    public class DAListSchema_1_6
        : DAListSchema_1_5
    {
        public DAListSchema_1_6(DbStorage storage)
            : this(new Version(1, 6), storage)
        {
        }

		public DAListSchema_1_6(Version version, DbStorage storage)
			: base(version, storage)
		{
		}

        protected override QueryBuilder BuildCreateQuery()
        {
            // The 1.5 override is not called; the new builder holds only the 1.6 resource.
            return Storage.CreateQueryBuilder() + ListSchemaRes_1_6.tables;
        }

        protected override void BuildClassificationDefMapping(
            StorageAttributesMapper mapper
            )
        {
            // Runs the 1.5 definition mapping first so its columns remain, then appends
            // can_be_managed.
            base.BuildClassificationDefMapping(mapper);

            mapper.AddMapping(ClassificationDefAttributes.CanBeManaged    , "can_be_managed");
        }

        protected override void BuildClassificationItemMapping(
            StorageAttributesMapper mapper
            )
        {
            // Same pattern for items: inherited columns first, then based_on_system_id.
            base.BuildClassificationItemMapping(mapper);

            mapper.AddMapping(ClassificationItemAttributes.BasedOnSystemId, "based_on_system_id");
        }

        # region private section

        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = OBVATO.Utilities.Logging.Logger.
                              GetLogger(
                    "OBVATO.Core.DataAccess.DAListSchema_1_6"
                    );
                }

                return m_logger;
            }
        }

        # endregion // private section

        # region private fields

        private Logger m_logger;

        # endregion // private fields
    }
}
