using System;
using OBVATO.Core.DataAccess.Schema.Event;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// DAEventSchema_1_35
    /// </summary>
    public class DAEventSchema_1_35 : DAEventSchema_1_34
    {
        /// <summary>
        /// DAEventSchema_1_35
        /// </summary>
        /// <param name="storage">The storage</param>
        public DAEventSchema_1_35(DbStorage storage) : this(new Version(1, 35), storage)
        {
        }

        /// <summary>
        /// DAEventSchema_1_35
        /// </summary>
        /// <param name="version">The version</param>
        /// <param name="storage">The storage</param>
        /// <returns>DAEventSchema_1_35</returns>
        public DAEventSchema_1_35(Version version, DbStorage storage) : base(version, storage)
        {
        }

        #region Protected methods
        /// <summary>
        /// BuildCreateQuery
        /// </summary>
        /// <returns>QueryBuilder</returns>
        protected override QueryBuilder BuildCreateQuery()
        {
            // Only the 1.35 table script goes into the create query. Earlier steps contribute
            // their own scripts when the database is upgraded through them, so re-adding base
            // scripts here would run them twice.
            return this.Storage.CreateQueryBuilder() + EventSchemaRes_1_35.tables;
        }

        /// <summary>
        /// BuildActivityMapping
        /// </summary>
        /// <param name="mapper">The mapper</param>
        protected override void BuildActivityMapping(StorageAttributesMapper mapper)
        {
            // Call the base first so the mappings from earlier versions stay in place. This step
            // only appends the expense columns that 1.35 adds to the activity table.
            base.BuildActivityMapping(mapper);
            mapper.AddMapping(ActivityAttributes.ExpenseId, "expense_id");
            mapper.AddMapping(ActivityAttributes.ExpenseTotal, "expense_total");
            mapper.AddMapping(ActivityAttributes.IsActive, "is_active");
            // The parent activity, by which an activity's children are loaded (and deleted with it).
            mapper.AddMapping(ActivityAttributes.ParentId, "parent_id");
        }

        /// <summary>
        /// The definitions of earlier versions, then is_leaf, which the 1.35 script's triggers keep
        /// from the parent_id of the other definitions.
        /// </summary>
        protected override void BuildActivityDefinitionMapping(StorageAttributesMapper mapper)
        {
            base.BuildActivityDefinitionMapping(mapper);
            mapper.AddMapping(ActivityDefinitionAttributes.IsLeaf, "is_leaf");
        }
        #endregion

        /// <summary>
        /// The logger is created lazily on first access and cached in m_logger.
        /// </summary>
        private Logger Log => m_logger ?? (m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAEventSchema_1_35"));
        private Logger m_logger;
    }
}
