/*
 * Adds schema step 1.25 of indexed_data on top of step 1.24. The constructors register three
 * tables, each with a callback that fills its attribute-to-column mapper, and BuildCreateQuery
 * supplies the script that creates them. The callbacks are virtual and are passed as delegates, so
 * when a later step overrides one, its override is the mapping used for that table. Client and
 * supplier map the same actor fields (id, type, gender, dates, name, lawyer flag) besides their
 * own number and dates.
 */
using System;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Core.DataAccess.Schema.IndexedData;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Step 1.25 of the "indexed_data" schema: the index tables of clients, suppliers and
    /// corporation information. Each row belongs to an actor; the actor's name, dates and city
    /// are read through a join on indexed_data.actor (DAIndexedClient, DAIndexedCorporationInfo),
    /// and later steps extend these mappings.
    /// </summary>
    internal class DAIndexedDataSchema_1_25 : DAIndexedDataSchema_1_24
    {
        /// <summary>
        /// Fixes the version at 1.25. The other constructor lets a later step pass its own version
        /// up this chain.
        /// </summary>
        public DAIndexedDataSchema_1_25(DbStorage storage)
            : this(new Version(1, 25), storage)
        {
        }

        public DAIndexedDataSchema_1_25(Version version, DbStorage storage)
            : base(version, storage)
        {
            // Each registration pairs an entity with its schema-qualified table and the callback
            // that fills its mapper.
            RegisterTable(IndexedDataEntity.Client, "indexed_data.client", BuildClientMapping);
            RegisterTable(IndexedDataEntity.Supplier, "indexed_data.supplier", BuildSupplierMapping);
            RegisterTable(IndexedDataEntity.CorporationInfo, "indexed_data.corporation_info", BuildCorporationInfoMapping);
        }

        protected override QueryBuilder BuildCreateQuery()
        {
            // Returns the 1.25 tables script whole, with nothing added around it.
            return Storage.CreateQueryBuilder() + IndexedDataSchemaRes_1_25.tables;
        }

        protected virtual void BuildClientMapping(StorageAttributesMapper mapper)
        {
            // Id comes first, then the shared tracking columns, then the client's own columns.
            mapper.AddMapping(StandardAttributes.Id, "id");
            AddTrackingMappings(mapper);
            mapper.AddMapping(IndexedClientAttributes.Number, "number");
            // Start and End are the client's own dates. The actor's dates are mapped separately,
            // to actor_start_date and actor_end_date.
            mapper.AddMapping(IndexedClientAttributes.Start, "start_date");
            mapper.AddMapping(IndexedClientAttributes.End, "end_date");
            mapper.AddMapping(IndexedClientAttributes.ActorId, "actor_id");
            mapper.AddMapping(IndexedClientAttributes.ActorType, "actor_type");
            mapper.AddMapping(IndexedClientAttributes.ActorGender, "actor_gender");
            mapper.AddMapping(IndexedClientAttributes.ActorStart, "actor_start_date");
            mapper.AddMapping(IndexedClientAttributes.ActorEnd, "actor_end_date");
            mapper.AddMapping(IndexedClientAttributes.ActorName, "actor_name");
            mapper.AddMapping(IndexedClientAttributes.ActorIsLawyer, "actor_is_lawyer");
            mapper.AddMapping(IndexedClientAttributes.Address, "address");
            mapper.AddMapping(IndexedClientAttributes.City, "city");
            // The classification attributes map two id columns, one for definitions and one for
            // items.
            mapper.AddMapping(IndexedClientAttributes.ClassificationDefIds, "class_def_ids");
            mapper.AddMapping(IndexedClientAttributes.ClassificationItemIds, "class_item_ids");
            // The responsible and attention actors each map both an id and a name.
            mapper.AddMapping(IndexedClientAttributes.ResponsibleActorId, "responsible_actor_id");
            mapper.AddMapping(IndexedClientAttributes.ResponsibleActorName, "responsible_actor_name");
            mapper.AddMapping(IndexedClientAttributes.AttentionActorId, "attention_actor_id");
            mapper.AddMapping(IndexedClientAttributes.AttentionActorName, "attention_actor_name");
            mapper.AddMapping(IndexedClientAttributes.TaxId, "tax_id");
            // no_matter ends the client mapping; suppliers have no such column.
            mapper.AddMapping(IndexedClientAttributes.NoMatter, "no_matter");
        }

        protected virtual void BuildSupplierMapping(StorageAttributesMapper mapper)
        {
            mapper.AddMapping(StandardAttributes.Id, "id");
            AddTrackingMappings(mapper);
            // Supplier shares the client's number, date, actor, address and classification
            // columns, but has no responsible actor, tax id or no_matter.
            mapper.AddMapping(IndexedSupplierAttributes.Number, "number");
            mapper.AddMapping(IndexedSupplierAttributes.Start, "start_date");
            mapper.AddMapping(IndexedSupplierAttributes.End, "end_date");
            mapper.AddMapping(IndexedSupplierAttributes.ActorId, "actor_id");
            mapper.AddMapping(IndexedSupplierAttributes.ActorType, "actor_type");
            mapper.AddMapping(IndexedSupplierAttributes.ActorGender, "actor_gender");
            mapper.AddMapping(IndexedSupplierAttributes.ActorStart, "actor_start_date");
            mapper.AddMapping(IndexedSupplierAttributes.ActorEnd, "actor_end_date");
            mapper.AddMapping(IndexedSupplierAttributes.ActorName, "actor_name");
            mapper.AddMapping(IndexedSupplierAttributes.ActorIsLawyer, "actor_is_lawyer");
            mapper.AddMapping(IndexedSupplierAttributes.Address, "address");
            mapper.AddMapping(IndexedSupplierAttributes.City, "city");
            mapper.AddMapping(IndexedSupplierAttributes.ClassificationDefIds, "class_def_ids");
            mapper.AddMapping(IndexedSupplierAttributes.ClassificationItemIds, "class_item_ids");
            mapper.AddMapping(IndexedSupplierAttributes.AttentionActorId, "attention_actor_id");
            mapper.AddMapping(IndexedSupplierAttributes.AttentionActorName, "attention_actor_name");
            // In their place, a supplier maps its general-ledger account both by id and by number.
            mapper.AddMapping(IndexedSupplierAttributes.GLAccountId, "gl_account_id");
            mapper.AddMapping(IndexedSupplierAttributes.GLAccountNumber, "gl_account_number");
        }

        protected virtual void BuildCorporationInfoMapping(StorageAttributesMapper mapper)
        {
            mapper.AddMapping(StandardAttributes.Id, "id");
            AddTrackingMappings(mapper);
            // Corporation info has no number and no dates of its own. It maps no actor type,
            // gender or lawyer flag.
            mapper.AddMapping(IndexedCorporationInfoAttributes.ActorId, "actor_id");
            mapper.AddMapping(IndexedCorporationInfoAttributes.Address, "address");
            mapper.AddMapping(IndexedCorporationInfoAttributes.FinancialYearEnd, "financial_year_end");
            mapper.AddMapping(IndexedCorporationInfoAttributes.LegalFormId, "legal_form_id");
            // The attribute names, spelled as they stand, map to initial_legal_system_id here and
            // to initial_legal_system_value below.
            mapper.AddMapping(IndexedCorporationInfoAttributes.IntialLegalSystemId, "initial_legal_system_id");
            mapper.AddMapping(IndexedCorporationInfoAttributes.CurrentLegalSystemId, "current_legal_system_id");
            mapper.AddMapping(IndexedCorporationInfoAttributes.ActorName, "actor_name");
            mapper.AddMapping(IndexedCorporationInfoAttributes.ActorStart, "actor_start_date");
            mapper.AddMapping(IndexedCorporationInfoAttributes.ActorEnd, "actor_end_date");
            // The legal form and the two legal systems each map an id column and a value column.
            mapper.AddMapping(IndexedCorporationInfoAttributes.LegalFormValue, "legal_form_value");
            mapper.AddMapping(IndexedCorporationInfoAttributes.IntialLegalSystemValue, "initial_legal_system_value");
            mapper.AddMapping(IndexedCorporationInfoAttributes.CurrentLegalSystemValue, "current_legal_system_value");
            // Here the actor's city goes to actor_city, while client and supplier use city.
            mapper.AddMapping(IndexedCorporationInfoAttributes.ActorCity, "actor_city");
        }
    }
}
