/*
 * Declares event-schema version 1.8, which adds a matter link to plannings and supplies the 1.8
 * table script.
 */
using System;
using OBVATO.Core.DataAccess.Schema.Event;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataAccess
{
    public class DAEventSchema_1_8 : DAEventSchema_1_7
    {
        #region Constructors
        public DAEventSchema_1_8(DbStorage storage) : this(new Version(1, 8), storage) { }

        public DAEventSchema_1_8(Version version, DbStorage storage) : base(version, storage) { }
        #endregion Constructors

        #region Protected methods
        protected override QueryBuilder BuildCreateQuery()
        {
            return Storage.CreateQueryBuilder() + EventSchemaRes_1_8.tables;
        }
        /// <summary>
        /// Base runs first, so for a 1.8 schema the planning columns run: id, tracking,
        /// timetable_id, reference_date, signed, name, responsible_id from 1.6, then matter_id.
        /// </summary>
        protected override void BuildPlanningMapping(StorageAttributesMapper mapper)
        {
            base.BuildPlanningMapping(mapper);
            mapper.AddMapping(PlanningAttributes.MatterId, "matter_id");
        }
        #endregion Protected methods

        #region Private fields and properties
        /// <summary>
        /// Created on first access and reused.
        /// </summary>
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAEventSchema_1_8");
                }
                return m_logger;
            }
        }
        #endregion Private fields and properties

        private Logger m_logger;
    }
}
