/*
 * Adds one column to the entity template mapping of 1.18 and swaps the create script for the 1.19
 * resource. The table registration is inherited from the 1.18 constructor, whose delegate
 * dispatches to the override below.
 */
using System;
using OBVATO.Core.DataObjects;
using OBVATO.Core.MultiEntities.DataAccess.Schema;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Schema 1.19 adds the notification reminders (days before expiration) of entity templates.
    /// </summary>
    public class DAMultiEntitiesSchema_1_19 : DAMultiEntitiesSchema_1_18
    {
        public DAMultiEntitiesSchema_1_19(DbStorage storage) : this(new Version("1.19"), storage)
        {
        }

        public DAMultiEntitiesSchema_1_19(Version version, DbStorage storage) : base(version, storage)
        {
        }

        protected override QueryBuilder BuildCreateQuery()
        {
            QueryBuilder query = Storage.CreateQueryBuilder();
            query += MultiEntitiesSchemaRes_1_19.tables;
            return query;
        }

        protected override void BuildEntityTemplateMapping(StorageAttributesMapper mapper)
        {
            // Calling the base first keeps every 1.18 template column mapped before the new one is
            // added.
            base.BuildEntityTemplateMapping(mapper);

            mapper.AddMapping(EntityTemplateAttributes.NotificationReminders, "notification_reminders");
        }
    }
}
