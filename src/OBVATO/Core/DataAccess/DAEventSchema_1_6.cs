/*
 * Declares event-schema version 1.6. It adds a responsible party to timetable templates and a
 * responsible actor to plannings by overriding their mapping methods, and it supplies the 1.6
 * table script.
 */
using System;
using OBVATO.Core.DataAccess.Schema.Event;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataAccess
{
    public class DAEventSchema_1_6 : DAEventSchema_1_5
    {
        #region Constructors
        public DAEventSchema_1_6(DbStorage storage) : this(new Version(1, 6), storage) { }

        public DAEventSchema_1_6(Version version, DbStorage storage) : base(version, storage) { }
        #endregion Constructors

        #region Protected methods
        protected override QueryBuilder BuildCreateQuery()
        {
            return Storage.CreateQueryBuilder() + EventSchemaRes_1_6.tables;
        }
        /// <summary>
        /// Base runs first, so the inherited timetable template columns stay. The responsible party
        /// is stored as an id column plus a type column.
        /// </summary>
        protected override void BuildTimetableTemplateMapping(StorageAttributesMapper mapper)
        {
            base.BuildTimetableTemplateMapping(mapper);
            mapper.AddMapping(TimetableTemplateAttributes.ResponsibleId, "responsible_id");
            mapper.AddMapping(TimetableTemplateAttributes.ResponsibleType, "responsible_type");
        }
        /// <summary>
        /// This also maps to a column named responsible_id, but on the planning table. Base runs
        /// first, so the column lands after the four planning columns from 1.3.
        /// </summary>
        protected override void BuildPlanningMapping(StorageAttributesMapper mapper)
        {
            base.BuildPlanningMapping(mapper);
            mapper.AddMapping(PlanningAttributes.ResponsibleActorId, "responsible_id");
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
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAEventSchema_1_6");
                }
                return m_logger;
            }
        }
        #endregion Private fields and properties

        private Logger m_logger;
    }
}
