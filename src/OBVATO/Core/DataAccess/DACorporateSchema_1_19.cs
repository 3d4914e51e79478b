/*
 * Corporate schema version 1.19 keeps everything the 1.18 layer registers and changes only the
 * create script, which now comes from the 1.19 tables resource.
 */
using OBVATO.Core.DataAccess.Schema.Corporate;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;
using System;

namespace OBVATO.Core.DataAccess
{
    internal class DACorporateSchema_1_19 : DACorporateSchema_1_18
    {
        public DACorporateSchema_1_19(DbStorage storage)
            : this(storage, new Version(1, 19))
        {
        }

        /// <summary>
        /// Forwards the version untouched to the 1.18 constructor, so a subclass can pass its own
        /// version number down the chain to the base.
        /// </summary>
        public DACorporateSchema_1_19(DbStorage storage, Version version)
            : base(storage, version)
        {
        }

        protected override QueryBuilder BuildCreateQuery()
        {
            // Does not call the base override, so the new builder holds only this version's tables
            // resource.
            return Storage.CreateQueryBuilder() + CorporateSchemaRes_1_19.tables;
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
                    "OBVATO.Core.DataAccess.DACorporateSchema_1_19"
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
