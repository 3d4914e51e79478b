/*
 * Extends the 1.17 multi-entities schema by one step. The create query runs the 1.18 resource
 * script, the entity mapping gains a template id column, and a new table gets its own mapping
 * callback. Each override calls its base first, so columns of earlier steps stay mapped, and later
 * steps extend the template mapping the same way.
 */
using System;
using OBVATO.Core.DataObjects;
using OBVATO.Core.MultiEntities.DataAccess.Schema;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Schema 1.18 adds the entity templates (the entities new entities are cloned from) and the
    /// template column of entities.
    /// </summary>
    public class DAMultiEntitiesSchema_1_18 : DAMultiEntitiesSchema_1_17
    {
        public DAMultiEntitiesSchema_1_18(DbStorage storage) : this(new Version("1.18"), storage)
        {
        }

        public DAMultiEntitiesSchema_1_18(Version version, DbStorage storage) : base(version, storage)
        {
            // The mapping callback is a virtual method passed as a delegate, so a later step can
            // add columns by overriding it without registering the table again.
            RegisterTable(MultiEntitiesEnum.EntityTemplate, "multi_entities.entity_template", BuildEntityTemplateMapping);
        }

        protected override QueryBuilder BuildCreateQuery()
        {
            QueryBuilder query = Storage.CreateQueryBuilder();
            // Only the 1.18 script is added and the base query is not called, so this step's SQL
            // stands alone.
            query += MultiEntitiesSchemaRes_1_18.tables;
            return query;
        }

        protected override void BuildEntityMapping(StorageAttributesMapper mapper)
        {
            base.BuildEntityMapping(mapper);

            mapper.AddMapping(EntityAttributes.EntityTemplateId, "entity_template_id");
        }

        protected virtual void BuildEntityTemplateMapping(StorageAttributesMapper mapper)
        {
            mapper.AddMapping(StandardAttributes.Id, "id");
            AddTrackingMappings(mapper);
            mapper.AddMapping(EntityTemplateAttributes.EntityId, "entity_id");
            mapper.AddMapping(EntityTemplateAttributes.Name, "name");
            mapper.AddMapping(EntityTemplateAttributes.IsActive, "is_active");
            mapper.AddMapping(EntityTemplateAttributes.PartnerEntityId, "partner_entity_id");
            mapper.AddMapping(EntityTemplateAttributes.ExpirationInDays, "expiration_in_days");
            mapper.AddMapping(EntityTemplateAttributes.IsExpirationSliding, "is_expiration_sliding");
        }
    }
}
