/*
 * Declares version 1.9 of the event schema on top of DAEventSchema_1_8. It registers three more
 * tables: activity code mappings, their items, and activity codes. Each table comes with a method
 * that fills a StorageAttributesMapper with attribute-to-column pairs. It also extends the
 * inherited activity, activity time and activity definition mappings by running the base mapping
 * first and then adding columns, and it supplies the 1.9 tables script as its creation query.
 * Versions 1.10 to 1.16 derive from this class and extend the same mapping methods in the same
 * base-first way.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.DataAccess.Schema.Event;
using OBVATO.Core.Storage;
using System;
using Logging = OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataAccess
{
    public class DAEventSchema_1_9 : DAEventSchema_1_8
    {
        public DAEventSchema_1_9(DbStorage storage)
            : this(new Version(1, 9), storage)
        {
        }

        public DAEventSchema_1_9(Version version, DbStorage storage)
            : base(version, storage)
        {
            // These registrations run after the base constructors have finished. Each delegate is
            // bound to a virtual method on this instance, so a subclass override of, say,
            // BuildActivityCode is the one called when the delegate is invoked.
            RegisterTable(EventEntity.ActivityCodeMapping, "event.activity_code_mapping", new Action<StorageAttributesMapper>(BuildActivityCodeMapping));
            RegisterTable(EventEntity.ActivityCodeMappingItem, "event.activity_code_mapping_item", new Action<StorageAttributesMapper>(BuildActivityCodeMappingItem));
            RegisterTable(EventEntity.ActivityCode, "event.activity_code", new Action<StorageAttributesMapper>(BuildActivityCode));
        }

        /// <summary>
        /// There is no base call, so only the 1.9 tables script is appended and the 1.8 script is
        /// not.
        /// </summary>
        protected override QueryBuilder BuildCreateQuery()
        {
            QueryBuilder query = this.Storage.CreateQueryBuilder();

            query += EventSchemaRes_1_9.tables;

            return query;
        }

        /// <summary>
        /// The base runs first, so fee_id and fee_rate are added to the inherited activity time
        /// columns instead of replacing them.
        /// </summary>
        protected override void BuildActivityTimeMapping(StorageAttributesMapper mapper)
        {
            base.BuildActivityTimeMapping(mapper);

            mapper.AddMapping(ActivityTimeAttributes.FeeId, "fee_id");
            mapper.AddMapping(ActivityTimeAttributes.FeeRate, "fee_rate");
        }

        /// <summary>
        /// Three definition columns are added after the inherited ones; 1.14 later adds
        /// sync_with_client_mail and filter_visible on top of these.
        /// </summary>
        protected override void BuildActivityDefinitionMapping(StorageAttributesMapper mapper)
        {
            base.BuildActivityDefinitionMapping(mapper);

            mapper.AddMapping(ActivityDefinitionAttributes.GLAccountId, "gl_account_id");
            mapper.AddMapping(ActivityDefinitionAttributes.TaxGroupTypeId, "tax_group_type_id");
            mapper.AddMapping(ActivityDefinitionAttributes.DefaultMinimumTime, "default_minimum_time");
        }

        /// <summary>
        /// Id is mapped first, then the tracking mappings from AddTrackingMappings, then the name,
        /// system id and relation type columns.
        /// </summary>
        protected virtual void BuildActivityCodeMapping(StorageAttributesMapper mapper)
        {
            mapper.AddMapping(StandardAttributes.Id, "id");

            AddTrackingMappings(mapper);

            mapper.AddMapping(ActivityCodeMappingAttributes.Name,                   "name");
            mapper.AddMapping(ActivityCodeMappingAttributes.SystemId,               "system_id");
            mapper.AddMapping(ActivityCodeMappingAttributes.RelationType,           "relation_type");
        }
        
        /// <summary>
        /// Each item points back to its mapping through act_code_mapping_id and to an activity
        /// definition through act_def_id. Note that TargetCode is stored in the column named
        /// code_id.
        /// </summary>
        protected virtual void BuildActivityCodeMappingItem(StorageAttributesMapper mapper)
        {
            mapper.AddMapping(StandardAttributes.Id, "id");

            AddTrackingMappings(mapper);

            mapper.AddMapping(ActivityCodeMappingItemAttributes.ActivityCodeMappingId,                  "act_code_mapping_id");
            mapper.AddMapping(ActivityCodeMappingItemAttributes.ActivityDefId,                          "act_def_id");
            mapper.AddMapping(ActivityCodeMappingItemAttributes.TargetCode,                             "code_id");
            mapper.AddMapping(ActivityCodeMappingItemAttributes.UseDefinitionDescription,               "use_definition_description");
        }

        /// <summary>
        /// The first activity column added in this chain; later versions add src_trans_id, state,
        /// fixed_fee and tec_date after it.
        /// </summary>
        protected override void BuildActivityMapping(StorageAttributesMapper mapper)
        {
            base.BuildActivityMapping(mapper);

            mapper.AddMapping(ActivityAttributes.InvoiceId, "invoice_id");
        }

        /// <summary>
        /// Follows the same order as the other two new tables: id, then tracking mappings, then
        /// code and description.
        /// </summary>
        protected virtual void BuildActivityCode(StorageAttributesMapper mapper)
        {
            mapper.AddMapping(StandardAttributes.Id, "id");

            AddTrackingMappings(mapper);

            mapper.AddMapping(ActivityCodeAttributes.Code, "code");
            mapper.AddMapping(ActivityCodeAttributes.Description, "description");
        }

#region Logging stuff.
        private Logging.Logger m_logger;
        private Logging.Logger Log
        {
            get
            {
                // Created on the first read of Log, then reused.
                if (m_logger == null)
                {
                    m_logger = Logging.Logger.GetLogger("OBVATO.Core.DataAccess.DAEventSchema_1_9");
                }

                return m_logger;
            }
        }
#endregion
    }
}
