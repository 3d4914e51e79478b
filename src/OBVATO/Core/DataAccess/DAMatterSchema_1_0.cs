/*
 * Base of the matter schema chain, registered under the name business\matter with MatterEntity as
 * its entity type. The constructor registers three tables, each with a virtual method that fills
 * its column mapping. Later versions in this chain override those methods to add columns and
 * replace BuildCreateQuery with their own scripts. The 1.0 create query holds a tables script
 * followed by a data script.
 */
using System;
using OBVATO.Core.DataAccess.Schema;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Serializers;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Helpers;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataAccess
{
    public class DAMatterSchema_1_0 : DASchema
    {
        /// <summary>
        /// Supplies version 1.0. Subclasses reach the two-argument constructor with their own
        /// version, so the base always receives the most-derived one.
        /// </summary>
        public DAMatterSchema_1_0(DbStorage storage) : this(storage, new Version(1, 0))
        {
            
        }

        /// <summary>
        /// Takes storage before version, the reverse of the publishing and Jaltetro schemas. The
        /// mapping builders are passed as virtual method groups, so each delegate calls the
        /// most-derived override. For a 1.9 schema, for example, the matter table gets the 1.0
        /// columns, then language, is_restricted, last_account_statement_notice, the four
        /// classification and pricing columns, and finally is_external.
        /// </summary>
        public DAMatterSchema_1_0(DbStorage storage, Version version) : base(typeof(MatterEntity), c_name, version, storage)
        {
            RegisterTable(MatterEntity.Matter, "business.matter", BuildMatterMapping);
            RegisterTable(MatterEntity.Intervenor, "business.intervenor", BuildIntervenorMapping);
            RegisterTable(MatterEntity.IntervenorRelation, "business.intervenor_relation", BuildIntervenorRelationMapping);
        }

        /// <summary>
        /// Like 1.1, this version appends a data script after its tables script. Later versions add
        /// tables only, or nothing.
        /// </summary>
        protected override QueryBuilder BuildCreateQuery() => Storage.CreateQueryBuilder() + Schema.Matter.MatterSchemaRes_1_0.tables + Schema.Matter.MatterSchemaRes_1_0.data;

        protected virtual void BuildMatterMapping(StorageAttributesMapper mapper)
        {            
            // Id comes first, then the shared tracking and lifetime columns from the base schema,
            // then the matter's own fields. Only the matter table takes lifetime mappings; the
            // intervenor tables take tracking only.
            mapper.AddMapping(StandardAttributes.Id, "id");
            AddTrackingMappings(mapper);
            AddLifetimeMappings(mapper);
            mapper.AddMapping(MatterAttributes.ClientId, "client_id");
            mapper.AddMapping(MatterAttributes.Type, "type");
            mapper.AddMapping(MatterAttributes.Number, "matter_number");
            mapper.AddMapping(MatterAttributes.Description, "description");
            mapper.AddMapping(MatterAttributes.ParentId, "parent_id");
            mapper.AddMapping(MatterAttributes.InfoBureauId, "infobureau_id");
        }

        protected virtual void BuildIntervenorMapping(StorageAttributesMapper mapper)
        {
            // Each intervenor row ties a matter_id to an actor_id, with adverse_party holding
            // IsAdverseParty.
            mapper.AddMapping(StandardAttributes.Id, "id");
            AddTrackingMappings(mapper);
            mapper.AddMapping(IntervenorAttributes.MatterId, "matter_id");
            mapper.AddMapping(IntervenorAttributes.ActorId, "actor_id");
            mapper.AddMapping(IntervenorAttributes.IsAdverseParty, "adverse_party");
        }

        protected virtual void BuildIntervenorRelationMapping(StorageAttributesMapper mapper)
        {
            // A relation row pairs intervenor_id with related_to_id. Version 1.3 adds
            // reference_number to this mapping.
            mapper.AddMapping(StandardAttributes.Id, "id");
            AddTrackingMappings(mapper);
            mapper.AddMapping(IntervenorRelationAttributes.IntervenorId, "intervenor_id");
            mapper.AddMapping(IntervenorRelationAttributes.RelatedToId, "related_to_id");
        }

        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAMatterSchema_1_0");
                }

                return m_logger;
            }
        }
        private Logger m_logger;

        /// <summary>
        /// Static because it is passed in the constructor initializer, where instance fields cannot
        /// be used. The verbatim string keeps the backslash literal.
        /// </summary>
        private static string c_name = @"business\matter";
    }
}
